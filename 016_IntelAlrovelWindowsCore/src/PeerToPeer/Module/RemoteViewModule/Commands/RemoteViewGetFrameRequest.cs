namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Commands
{
    using System;

    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Command.Serialize;
    using Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Constants;

    /// <summary>
    /// The remote view get frame request.
    /// </summary>
    public class RemoteViewGetFrameRequest : CommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteViewGetFrameRequest"/> class.
        /// </summary>
        /// <param name="commandSerializer">
        /// The command serializer.
        /// </param>
        public RemoteViewGetFrameRequest(ICommandSerializer commandSerializer)
            : base(commandSerializer)
        {
        }

        /// <summary>
        /// Gets or sets the presentation id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the frame type.
        /// </summary>
        public PresentationFrameType FrameType { get; set; }

        /// <summary>
        /// The to message.
        /// </summary>
        /// <returns>
        /// The <see cref="Message"/>.
        /// </returns>
        public override Message ToMessage()
        {
            // Serialized by the shared serializer and broadcast to every peer's remote view
            // module, so any peer holding the presentation can answer.
            Message message = new Message
            {
                Priority = MessagePriority.Normal,
                Data = this.CommandSerializer.Serialize(this),
                DataType = DataType.RemoteViewGetFrameRequest,
                SourceModuleId = RemoteViewMessageConstants.RemoteViewModuleId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = RemoteViewMessageConstants.RemoteViewModuleId
            };

            return message;
        }

        /// <summary>
        /// The print object.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string PrintObject()
        {
            // Summary holds only the presentation id and the requested frame type, which are all
            // this request carries.
            string baseDisplay = this.GetType().Name + Environment.NewLine
                                 + $"Presentation Id: {this.Id}. "
                                 + $"Frame type: {this.FrameType} ";

            return baseDisplay;
        }
    }
}
