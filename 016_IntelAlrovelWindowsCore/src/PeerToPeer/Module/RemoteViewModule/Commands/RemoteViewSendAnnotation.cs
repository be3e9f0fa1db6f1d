namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Commands
{
    using System;

    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Command.Serialize;
    using Intel.Alrovel.Common.Display;
    using Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Constants;

    /// <summary>
    /// The remote view send annotation.
    /// </summary>
    public class RemoteViewSendAnnotation : CommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteViewSendAnnotation"/> class.
        /// </summary>
        /// <param name="commandSerializer">
        /// The command serializer.
        /// </param>
        public RemoteViewSendAnnotation(ICommandSerializer commandSerializer)
            : base(commandSerializer)
        {
        }

        /// <summary>
        /// Gets or sets the unique presentation identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the stroke.
        /// </summary>
        public Stroke Stroke { get; set; }

        /// <summary>
        /// The to message.
        /// </summary>
        /// <returns>
        /// The <see cref="Message"/>.
        /// </returns>
        public override Message ToMessage()
        {
            // Serialized with the stroke and the presentation id it belongs to, and broadcast to
            // every peer's remote view module.
            Message message = new Message
            {
                Priority = MessagePriority.Normal,
                Data = this.CommandSerializer.Serialize(this),
                DataType = DataType.RemoteViewSendAnnotation,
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
            // Only the color and point count are logged, not the points, which keeps log lines
            // short. Null-conditionals let a missing stroke or point list print empty text.
            string baseDisplay = this.GetType().Name + Environment.NewLine
                                 + $"Presentation Id: {this.Id}. "
                                 + $"Stroke ARGB color: {this.Stroke?.ArgbColor}. "
                                 + $"Stroke points count: {this.Stroke?.Points?.Count}";

            return baseDisplay;
        }
    }
}
