using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol
{
    /// <summary>
    /// ScreenSharingResolutionChangeNotification class.
    /// </summary>
    /// <seealso cref="T:Intel.Alrovel.Common.Command.CommandBase" />
    public class ScreenSharingResolutionChangeNotification : CommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenSharingResolutionChangeNotification"/> class.
        /// </summary>
        /// <param name="commandSerializer">The command serializer.</param>
        public ScreenSharingResolutionChangeNotification(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public int Width { get; set; }

        /// <summary>
        ///     Creates a Message.
        /// </summary>
        /// <returns>A Message.</returns>
        public override Message ToMessage()
        {
            var constGuid = Guid.Parse("6E74DE91-1458-4793-9110-50DD087E6FCF");
            var message = new Message
            {
                Priority = MessagePriority.High,
                SourceId = constGuid,
                Data = CommandSerializer.Serialize(this),
                DataType = (int)ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingResolutionChangeNotification,
                SourceModuleId = constGuid,
                TargetId = MessageConstants.TargetBroadcastId,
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
