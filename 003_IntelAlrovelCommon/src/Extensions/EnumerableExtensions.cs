using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Intel.Alrovel.Common.Extensions
{
    /// <summary>
    /// Represents a EnumerableExtensions
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// PrintCollectionWithLock Method.
        /// </summary>
        /// <typeparam name="T">The class type.</typeparam>
        /// <param name="collection">The collection that will be printed.</param>
        /// <returns>Returns string of the collection.</returns>
        public static string PrintCollectionWithLock<T>(this Collection<T> collection)
        {
            // A null collection yields an empty string, the same as an empty one.
            var returnString = string.Empty;

            if (collection == null)
            {
                return returnString;
            }

            // Lock the collection to ensure thread safety
            lock (collection)
            {
                // Locking the collection itself only helps if every writer locks the same
                // instance.
                for (var i = 0; i < collection.Count; i++)
                {
                    var element = collection[i];
                    // Elements are separated by new lines with none after the last; e.g. [1, 2, 3]
                    // prints "1", "2", "3" on three lines.
                    returnString += i == collection.Count - 1
                        ? string.Format("{0}", element)
                        : string.Format("{0}{1}", element, System.Environment.NewLine);
                }
            }
            return returnString;
        }

        /// <summary>
        /// PrintCollection Method.
        /// </summary>
        /// <typeparam name="T">The class type.</typeparam>
        /// <param name="collection">The collection that will be printed.</param>
        /// <returns>Returns string of the collection.</returns>
        public static string PrintCollection<T>(this Collection<T> collection)
        {
            var returnString = string.Empty;

            if (collection == null)
            {
                return returnString;
            }

            // Without a lock, a concurrent change can shift Count mid-loop and throw or skip
            // elements.
            for (var i = 0; i < collection.Count; i++)
            {
                var element = collection[i];
                returnString += i == collection.Count - 1
                    ? string.Format("{0}", element)
                    : string.Format("{0}{1}", element, System.Environment.NewLine);
            }
            
            return returnString;
        }

        /// <summary>
        /// PrintList with lock.
        /// </summary>
        /// <typeparam name="T">Class type List.</typeparam>
        /// <param name="list">List instance.</param>
        /// <returns>Returns string of the list.</returns>
        public static string PrintListWithLock<T>(this List<T> list)
        {
            // A null list yields an empty string, the same as an empty one.
            var returnString = string.Empty;

            if (list == null)
            {
                return returnString;
            }

            // Lock the list to ensure thread safety
            lock (list)
            {
                // The lock is on the list instance, so it guards only against writers that lock
                // the same list.
                for (var i = 0; i < list.Count; i++)
                {
                    var element = list[i];
                    returnString += i == list.Count - 1
                        ? string.Format("{0}", element)
                        : string.Format("{0}{1}", element, System.Environment.NewLine);
                }
            }

            return returnString;
        }

        /// <summary>
        /// PrintList Method.
        /// </summary>
        /// <typeparam name="T">The class type.</typeparam>
        /// <param name="list">The collection that will be printed.</param>
        /// <returns>Returns string of the collection.</returns>
        public static string PrintList<T>(this List<T> list)
        {
            var returnString = string.Empty;

            if (list == null)
            {
                return returnString;
            }

            // Unlocked twin of PrintListWithLock; output format is identical.
            for (var i = 0; i < list.Count; i++)
            {
                var element = list[i];
                returnString += i == list.Count - 1
                    ? string.Format("{0}", element)
                    : string.Format("{0}{1}", element, System.Environment.NewLine);
            }
            
            return returnString;
        }

        /// <summary>
        /// Print dicionary with the lock.
        /// </summary>
        /// <typeparam name="T">The class type.</typeparam>
        /// <param name="dictionary">Is the key value pair.</param>
        /// <returns>Retunrs the string of the dictionary.</returns>
        public static string PrintDictionaryWithLock<T>(this Dictionary<T, T> dictionary)
        {
            // Keys and values must share one type T, so this only applies to dictionaries such as
            // Dictionary<string, string>.
            var returnString = string.Empty;

            if (dictionary == null)
            {
                return returnString;
            }

            // Lock the dictionary to ensure thread safety
            lock (dictionary)
            {
                var isFirst = true;
                // This loop writes each entry once, with a new line between entries and none after
                // the last.
                foreach (var element in dictionary)
                {
                    if (isFirst)
                    {
                        returnString += string.Format("Key: {0}.{1}Value: {2}.", element.Key, System.Environment.NewLine,
                            element.Value);
                        isFirst = false;
                        continue;
                    }

                    returnString += string.Format("{0}Key: {1}.{2}Value: {3}.", System.Environment.NewLine, element.Key,
                        System.Environment.NewLine, element.Value);
                }

                // The second format is only reached when the loop wrote no entries, so each entry
                // is printed once.
                if (isFirst)
                returnString = dictionary.Aggregate(returnString, (current, element) => current +
                                                                                        string.Format(
                                                                                            "Key: {0}.{1}Value: {2}.{3}",
                                                                                            element,
                                                                                            System.Environment.NewLine,
                                                                                            element.Value,
                                                                                            System.Environment
                                                                                                .NewLine));
            }

            return returnString;
        }

        /// <summary>
        /// Print dicionary.
        /// </summary>
        /// <typeparam name="T">The class type.</typeparam>
        /// <param name="dictionary">Is the key value pair.</param>
        /// <returns>Retunrs the string of the dictionary.</returns>
        public static string PrintDictionary<T>(this Dictionary<T, T> dictionary)
        {
            // Keys and values must share one type T.
            var returnString = string.Empty;

            if (dictionary == null)
            {
                return returnString;
            }

            var isFirst = true;
            // First pass writes each entry as Key and Value lines, separated by new lines with
            // none after the last.
            foreach (var element in dictionary)
            {
                if (isFirst)
                {
                    returnString += string.Format("Key: {0}.{1}Value: {2}.", element.Key, System.Environment.NewLine,
                        element.Value);
                    isFirst = false;
                    continue;
                }

                returnString += string.Format("{0}Key: {1}.{2}Value: {3}.", System.Environment.NewLine, element.Key,
                    System.Environment.NewLine, element.Value);
            }

            // Second pass only runs when the first pass wrote no entries, so each entry is printed
            // once.
            if (isFirst)
            returnString = dictionary.Aggregate(returnString, (current, element) =>
                current + string.Format("Key: {0}.{1}Value: {2}.{3}", element, System.Environment.NewLine,
                    element.Value,
                    System.Environment.NewLine));

            return returnString;
        }
    }
}
