using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Display;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol
{
    /// <summary>
    /// ScreenSharingNewAnnotationStroke class.
    /// </summary>
    /// <seealso cref="T:Intel.Alrovel.Common.Command.CommandBase" />
    public class ScreenSharingNewAnnotationStroke : CommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenSharingNewAnnotationStroke"/> class.
        /// </summary>
        /// <param name="commandSerializer">The command serializer.</param>
        public ScreenSharingNewAnnotationStroke(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <summary>
        /// Gets or sets the stroke.
        /// </summary>
        /// <value>
        /// The stroke.
        /// </value>
        public Stroke Stroke { get; set; }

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
                DataType = (int)ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingNewAnnotationStroke,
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
            return GetType().Name;
        }
    }
}
