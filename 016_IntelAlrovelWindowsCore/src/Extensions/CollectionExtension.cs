using System.Collections.ObjectModel;
using System;

namespace Intel.Alrovel.Windows.Core.Extensions
{
    public static class CollectionExtension
    {
        /// <summary>
        /// Removes every item matching the predicate; a null or empty collection is left as is.
        /// </summary>
        public static void Remove<T>(this Collection<T> collection, Func<T, bool> predicate)
        {
            if (collection == null || collection.Count == 0)
            {
                return;
            }

            // Walks backwards so RemoveAt does not shift the indexes still to be visited.
            for (int index = collection.Count - 1; index >= 0; --index)
            {
                if (!predicate(collection[index]))
                    continue;
                collection.RemoveAt(index);
            }
        }
    }
}
