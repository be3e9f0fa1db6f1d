namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Commands
{
    using System;

    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Command.Serialize;
    using Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Constants;

    /// <summary>
    /// The remote view presentation started.
    /// </summary>
    public class RemoteViewPresentationStarted : CommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteViewPresentationStarted"/> class.
        /// </summary>
        /// <param name="commandSerializer">
        /// The command serializer.
        /// </param>
        public RemoteViewPresentationStarted(ICommandSerializer commandSerializer)
            : base(commandSerializer)
        {
        }

        /// <summary>
        /// Gets or sets the presentation.
        /// </summary>
        public Presentation Presentation { get; set; }

        /// <summary>
        /// The to message.
        /// </summary>
        /// <returns>
        /// The <see cref="Message"/>.
        /// </returns>
        public override Message ToMessage()
        {
            // Serialized by the shared serializer and broadcast to every peer's remote view module
            // to announce the new presentation.
            Message message = new Message
            {
                Priority = MessagePriority.Normal,
                Data = this.CommandSerializer.Serialize(this),
                DataType = DataType.RemoteViewStarted,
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
            // Every part is reached by null-conditional access, so a missing presentation, user or
            // hub prints empty fields instead of throwing.
            string baseDisplay = this.GetType().Name + Environment.NewLine
                                 + $"Presentation Id: {this.Presentation?.Id}. "
                                 + $"UserId: {this.Presentation?.UserInfo?.Id}. "
                                 + $"HubId: {this.Presentation?.HubInfo?.Id}. "
                                 + $"Width: {this.Presentation?.Width}. "
                                 + $"Height: {this.Presentation?.Height}. ";

            // Returns the type name followed by one summary line of the presentation's id, owner,
            // hub and size.
            return baseDisplay;
        }
    }
}
