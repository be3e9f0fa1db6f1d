/*
 * Holds a concurrent message queue with its current capacity and message size settings and their
 * minimum and maximum bounds. It also holds a ratio and a counter that resets to zero once it is
 * set above that ratio.
 */
using System.Collections.Concurrent;
using Intel.Alrovel.Common.Command;

namespace Intel.Alrovel.Windows.Core.Command.Connection
{
    public class MessageQueueModel
    {
        public ConcurrentQueue<Message> Queue { get; set; }
        public int QueueCapacity { get; set; }
        public int MinQueueCapacity { get; set; }
        public int MaxQueueCapacity { get; set; }
        public int MessageSize { get; set; }
        public int MinMessageSize { get; set; }
        public int MaxMessageSize { get; set; }

        private int _ratio;

        public int Ratio
        {
            get => _ratio;
            set => _ratio = value;
        }

        private int _ratioCounter;

        public int RatioCounter
        {
            get => _ratioCounter;
            // For example, with Ratio 3, setting 3 keeps 3 but setting 4 stores 0. The comparison
            // uses the ratio current at the time of setting.
            set => _ratioCounter = value > _ratio ? 0 : value;
        }

    }
}
