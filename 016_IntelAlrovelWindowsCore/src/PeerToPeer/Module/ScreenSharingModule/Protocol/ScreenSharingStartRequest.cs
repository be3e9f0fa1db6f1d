using System;
using System.Collections.Generic;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Core;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol
{
    /// <summary>
    ///     ScreenSharingStartRequest class.
    /// </summary>
    /// <seealso cref="T:Intel.Alrovel.Common.Command.CommandBase" />
    public class ScreenSharingStartRequest : CommandBase
    {
        /// <summary>
        ///     Initializes a new instance of the
        ///     Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol.ScreenSharingStartRequest class.
        /// </summary>
        /// <param name="commandSerializer">The command serializer.</param>
        public ScreenSharingStartRequest(ICommandSerializer commandSerializer)
            : base(commandSerializer)
        {
        }

        /// <summary>
        ///     Gets or sets the width.
        /// </summary>
        /// <value>
        ///     The width.
        /// </value>
        public int Width { get; set; }

        /// <summary>
        ///     Gets or sets the height.
        /// </summary>
        /// <value>
        ///     The height.
        /// </value>
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the codec.
        /// </summary>
        /// <value>
        /// The codec.
        /// </value>
        public ModuleConstants.Codecs Codec { get; set; }

        /// <summary>
        /// Gets or sets the take over token.
        /// </summary>
        /// <value>
        /// The take over token.
        /// </value>
        public Guid TakeOverToken { get; set; }

        /// <summary>
        /// Gets or sets the selected displays.
        /// </summary>
        /// <value>
        /// The selected displays.
        /// </value>
        public List<PhysicalDisplay> SelectedDisplays { get; set; }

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
                DataType = (int)ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingStartRequest,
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
            return GetType().Name + Environment.NewLine
                + string.Format("{0}: {1}{2}", "Width", Width, Environment.NewLine)
                + string.Format("{0}: {1}{2}", "Height", Height, Environment.NewLine)
                + string.Format("{0}: {1}{2}", "Codec", Codec, Environment.NewLine)
                + string.Format("{0}: {1}{2}", "TakeOverToken", TakeOverToken, Environment.NewLine)
                + string.Format("{0}: {1}{2}", "SelectedDisplays", SelectedDisplays, Environment.NewLine);
        }
    }
}
