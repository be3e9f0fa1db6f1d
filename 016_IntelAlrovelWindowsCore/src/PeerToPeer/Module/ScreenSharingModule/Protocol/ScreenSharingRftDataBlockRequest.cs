using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol
{
    /// <summary>
    /// ScreenSharingRftDataBlockRequest class.
    /// </summary>
    /// <seealso cref="T:Intel.Alrovel.Common.Command.CommandBase" />
    public class ScreenSharingRftDataBlockRequest : CommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenSharingRftDataBlockRequest"/> class.
        /// </summary>
        /// <param name="commandSerializer">The command serializer.</param>
        public ScreenSharingRftDataBlockRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public byte[] Data { get; set; }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public long Index { get; set; }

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
                Data = Data,
                DataType = (int)ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingRftDataBlockRequest,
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
