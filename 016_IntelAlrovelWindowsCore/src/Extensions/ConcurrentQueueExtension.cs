using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.Extensions
{
    internal static class ConcurrentQueueExtension
    {
        /// <summary>
        /// Lazy: items are removed only as the result is enumerated, at most max of them.
        /// </summary>
        public static IEnumerable<T> Dequeue<T>(this ConcurrentQueue<T> queue, int max)
        {
            for (var i = 0; i < max && queue.TryDequeue(out T entry); i++) yield return entry;
        }

        /// <summary>
        /// Lazy: drains the queue as enumerated, including items added while enumerating.
        /// </summary>
        public static IEnumerable<T> Dequeue<T>(this ConcurrentQueue<T> queue)
        {
            while (queue.TryDequeue(out T entry)) yield return entry;
        }
    }
}
