namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Commands
{
    using System;

    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Command.Serialize;
    using Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Constants;

    /// <summary>
    /// The remote view presentation stopped.
    /// </summary>
    public class RemoteViewPresentationStopped : CommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteViewPresentationStopped"/> class.
        /// </summary>
        /// <param name="commandSerializer">
        /// The command serializer.
        /// </param>
        public RemoteViewPresentationStopped(ICommandSerializer commandSerializer)
            : base(commandSerializer)
        {
        }

        /// <summary>
        /// Gets or sets the unique presentation id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The to message.
        /// </summary>
        /// <returns>
        /// The <see cref="Message"/>.
        /// </returns>
        public override Message ToMessage()
        {
            // Only the presentation id is sent, broadcast to every peer's remote view module;
            // receivers match on that id alone.
            Message message = new Message
            {
                Priority = MessagePriority.Normal,
                Data = this.CommandSerializer.Serialize(this),
                DataType = DataType.RemoteViewStopped,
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
            // Summary holds just the id, since the stop notice carries nothing else.
            string baseDisplay = this.GetType().Name + Environment.NewLine
                                 + $"Presentation Id: {this.Id} ";

            return baseDisplay;
        }
    }
}
