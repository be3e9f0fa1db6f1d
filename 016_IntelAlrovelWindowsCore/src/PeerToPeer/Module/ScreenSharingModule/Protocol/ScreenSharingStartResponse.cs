using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol
{
    /// <summary>
    ///     ScreenSharingStartResponse class.
    /// </summary>
    /// <seealso cref="T:Intel.Alrovel.Common.Command.CommandBase" />
    public class ScreenSharingStartResponse : CommandBase
    {
        /// <summary>
        ///     Initializes a new instance of the
        ///     Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol.ScreenSharingStartResponse class.
        /// </summary>
        /// <param name="commandSerializer">The command serializer.</param>
        public ScreenSharingStartResponse(ICommandSerializer commandSerializer)
            : base(commandSerializer)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the operation was successful.
        /// </summary>
        /// <value>
        ///   <c>true</c> if successful; otherwise, <c>false</c>.
        /// </value>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets the session identifier.
        /// </summary>
        /// <value>
        /// The session identifier.
        /// </value>
        public Guid SessionId { get; set; }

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
                DataType = (int)ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingStartResponse,
                SourceModuleId = constGuid,
                TargetId = Guid.Empty,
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
                + string.Format("{0}: {1}{2}", "Success", Success, Environment.NewLine)
                + string.Format("{0}: {1}{2}", "SessionId", SessionId, Environment.NewLine);
        }
    }
}
