namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Commands
{
    using System;
    using System.Collections.ObjectModel;

    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Command.Serialize;
    using Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Constants;

    /// <summary>
    /// The remote view get all presentations response.
    /// </summary>
    public class RemoteViewGetAllPresentationsResponse : CommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteViewGetAllPresentationsResponse"/> class.
        /// </summary>
        /// <param name="commandSerializer">
        /// The command serializer.
        /// </param>
        public RemoteViewGetAllPresentationsResponse(ICommandSerializer commandSerializer)
            : base(commandSerializer)
        {
            // Starts with an empty collection, so a freshly built response lists no presentations
            // and PrintObject can enumerate it without a null check.
            this.Presentations = new Collection<Presentation>();
        }

        /// <summary>
        /// Gets or sets the presentations.
        /// </summary>
        public Collection<Presentation> Presentations { get; set; }

        /// <summary>
        /// The to message.
        /// </summary>
        /// <returns>
        /// The <see cref="Message"/>.
        /// </returns>
        public override Message ToMessage()
        {
            // The whole command goes through the shared serializer and is broadcast to every
            // peer's remote view module, addressed to that module on both ends.
            Message message = new Message
            {
                Priority = MessagePriority.Normal,
                Data = this.CommandSerializer.Serialize(this),
                DataType = DataType.RemoteViewGetAllPresentationsResponse,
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
            // The type name heads the summary; each presentation then adds one line, so an empty
            // list prints the name alone.
            string baseDisplay = this.GetType().Name ?? string.Empty;

            // Presentations is settable and is enumerated without a null check, so assigning null
            // makes this loop throw.
            foreach (var presentation in this.Presentations)
            {
                // Null-conditional access keeps one null entry, or one missing user or hub, from
                // breaking the log line; those fields print as empty text.
                baseDisplay +=
                    $"{Environment.NewLine} Presentation Id: {presentation?.Id}. "
                    + $"UserId: {presentation?.UserInfo?.Id}. "
                    + $"HubId: {presentation?.HubInfo?.Id}. "
                    + $"Width: {presentation?.Width}. "
                    + $"Height: {presentation?.Height}. ";
            }

            return baseDisplay;
        }
    }
}
