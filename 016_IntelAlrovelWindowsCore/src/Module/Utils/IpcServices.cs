/*
 * Registers one IPC remoting channel per process on the given port name, with binary formatter
 * sinks for both the server and client sides. The static lock and the Registered flag turn
 * repeated or concurrent calls after the first into no-ops. A later call with a different portName
 * therefore changes nothing.
 */
namespace Intel.Alrovel.Windows.Core.Module.Utils
{
    using System.Collections;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Runtime.Serialization.Formatters;

    public class IpcServices
    {
        private static readonly object Mutex = new object();

        /// <summary>
        /// Because the setter is public, setting this to true from outside makes RegisterChannel
        /// return without registering.
        /// </summary>
        public static bool Registered { get; set; }

        public static void RegisterChannel(string portName)
        {
            lock (Mutex)
            {

                if (Registered)
                    return;

                var prov = new BinaryServerFormatterSinkProvider
                {
                    TypeFilterLevel = TypeFilterLevel.Full
                };

                var propsOut = new BinaryClientFormatterSinkProvider();

                IDictionary props = new Hashtable();
                props["portName"] = portName;

                var chan = new IpcChannel(props, propsOut, prov);
                ChannelServices.RegisterChannel(chan, false);

                Registered = true;
            }
        }
    }
}
