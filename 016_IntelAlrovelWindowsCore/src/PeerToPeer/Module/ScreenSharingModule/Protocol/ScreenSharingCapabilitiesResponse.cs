using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Core;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol
{
    /// <summary>
    ///     ScreenSharingCapabilitiesResponse class.
    /// </summary>
    /// <seealso cref="T:Intel.Alrovel.Common.Command.CommandBase" />
    public class ScreenSharingCapabilitiesResponse : CommandBase
    {
        /// <summary>
        ///     Initializes a new instance of the
        ///     Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol.ScreenSharingCapabilitiesResponse class.
        /// </summary>
        /// <param name="commandSerializer">The command serializer.</param>
        public ScreenSharingCapabilitiesResponse(ICommandSerializer commandSerializer)
            : base(commandSerializer)
        {
        }

        /// <summary>
        ///     Gets or sets the screencount.
        /// </summary>
        /// <value>
        ///     The screencount.
        /// </value>
        public int ScreenCount { get; set; }

        /// <summary>
        ///     Gets or sets the screens.
        /// </summary>
        /// <value>
        ///     The screens.
        /// </value>
        public Collection<PhysicalDisplay> Screens { get; set; }
        
        /// <summary>
        /// Gets or sets the codecs.
        /// </summary>
        /// <value>
        /// The codecs.
        /// </value>
        public List<ModuleConstants.Codecs> Codecs { get; set; }

        /// <summary>
        /// Gets or sets the high performance mouse port.
        /// </summary>
        /// <value>
        /// The high performance mouse port.
        /// </value>
        public int HighPerformanceMousePort { get; set; }

        /// <summary>
        /// Gets or sets the ip.
        /// </summary>
        /// <value>
        /// The ip.
        /// </value>
        public string Ip { get; set; }

        /// <summary>
        ///     Creates a Message.
        /// </summary>
        /// <returns>
        ///     A Message.
        /// </returns>
        public override Message ToMessage()
        {
            var constGuid = Guid.Parse("6E74DE91-1458-4793-9110-50DD087E6FCF");
            var message = new Message
            {
                Priority = MessagePriority.High,
                SourceId = constGuid,
                Data = CommandSerializer.Serialize(this),
                DataType = (int)ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingCapabilitiesResponse,
                SourceModuleId = constGuid,
                TargetId = constGuid,
                TargetModuleId = constGuid
            };

            return message;
        }

        /// <summary>
        ///     Method to print the object out in log files etc.
        /// </summary>
        /// <returns>
        ///     The object as a string.
        /// </returns>
        public override string PrintObject()
        {
            return GetType().Name;
        }
    }
}
