using System.AddIn.Pipeline;
using System.Windows;
using System.Windows.Threading;

namespace Intel.Alrovel.Common.Module.Common
{
    /// <summary>
    /// Represents a ContractCreator
    /// </summary>
    public class ContractCreator
    {
        /// <summary>
        /// Shared by every caller in the process and set once; CreateContract throws
        /// NullReferenceException if SetUpDispatcher has not run first.
        /// </summary>
        private static Dispatcher _dispatcher;
        /// <summary>
        /// Create Contract from Framework Element.
        /// </summary>
        /// <param name="moduleUi">Is the framework module of the user interface.</param>
        /// <returns>Return a MarshalNativeHandleContract.</returns>
        public static MarshalNativeHandleContract CreateContract(FrameworkElement moduleUi)
        {
            MarshalNativeHandleContract contract = null;

            // Invoke blocks until the adapter is built on the dispatcher thread, because WPF
            // elements can only be touched from the thread that owns them.
            _dispatcher.Invoke(delegate
            {
                var nativeHandleContract = FrameworkElementAdapters.ViewToContractAdapter(moduleUi);
                contract = new MarshalNativeHandleContract(nativeHandleContract);
            });

            return contract;
        }

        /// <summary>
        /// Setup the dispatcher of the framework.
        /// </summary>
        /// <param name="currentDispatcher">Is the dispatcher that will be setup.</param>
        public static void SetUpDispatcher(Dispatcher currentDispatcher)
        {
            // Only the first dispatcher passed in is kept; later calls are ignored.
            if (_dispatcher == null)
            {
                _dispatcher = currentDispatcher;
            }
        }
    }
}
