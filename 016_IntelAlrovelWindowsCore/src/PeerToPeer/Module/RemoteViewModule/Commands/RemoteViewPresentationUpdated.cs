namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Commands
{
    using System;

    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Command.Serialize;
    using Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Constants;

    /// <summary>
    /// The remote view presentation updated.
    /// </summary>
    public class RemoteViewPresentationUpdated : CommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteViewPresentationUpdated"/> class.
        /// </summary>
        /// <param name="commandSerializer">
        /// The command serializer.
        /// </param>
        public RemoteViewPresentationUpdated(ICommandSerializer commandSerializer)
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
            // Serialized with the full presentation and broadcast like the start notice, so peers
            // can replace their copy by id.
            Message message = new Message
            {
                Priority = MessagePriority.Normal,
                Data = this.CommandSerializer.Serialize(this),
                DataType = DataType.RemoteViewUpdated,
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
