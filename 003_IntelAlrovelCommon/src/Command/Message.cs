using System;
using System.Runtime.InteropServices;

namespace Intel.Alrovel.Common.Command
{
    /// <summary>
    ///     Message used for inter-module communication
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public class Message
    {
        /// <summary>
        /// A public parameterless constructor lets COM clients create the class. TargetId stays
        /// Guid.Empty until set, so a new message is broadcast to all endpoints unless a target is
        /// assigned.
        /// </summary>
        public Message()
        {
            // Without a payload, Data is a zero-length array rather than null, so Data.Length can
            // be read directly.
            Data = new byte[0];
        }

        /// <summary>
        ///     Priority of the message when being transfered.
        /// </summary>
        public MessagePriority Priority { get; set; }

        /// <summary>
        ///     Id of the endpoint this message is intended for, or Guid.Empty if it is to be broadcast to all connected
        ///     endpoints.
        /// </summary>
        public Guid TargetId { get; set; }

        /// <summary>
        ///     Module running on the target endpoint that message will be sent to, or Guid.Empty if not relevent.
        /// </summary>
        public Guid TargetModuleId { get; set; }

        /// <summary>
        ///     Id of endpoint that message originated from.
        /// </summary>
        public Guid SourceId { get; set; }

        /// <summary>
        ///     Module running on endpoint that message originated from.
        /// </summary>
        public Guid SourceModuleId { get; set; }

        /// <summary>
        ///     Data type of the message
        /// </summary>
        public int DataType { get; set; }

        /// <summary>
        ///     Binary content of the message
        /// </summary>
        public byte[] Data { get; set; }
    }
}
