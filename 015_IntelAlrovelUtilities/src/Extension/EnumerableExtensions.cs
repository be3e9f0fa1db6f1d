using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace Intel.Alrovel.Utilities.Extension
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Creates a copy of a collection.
        /// <code>
        /// Collection&lt;T&gt; test = new Collection&lt;T&gt;().CloneCollectionWithLock();
        /// </code>
        /// The <see cref="Collection{T}"/> has the <see cref="ExtensionAttribute"/>, and the first
        /// argument of the method also has the <see cref="ExtensionAttribute"/> meaning the usage is 
        /// as if it is an instance method like the example above.         
        /// </summary>
        /// <typeparam name="T">The type of the item of the collection.</typeparam>
        /// <param name="toClone">The original collection.</param>
        /// <returns>The cloned instance.</returns>
        public static Collection<T> CloneCollectionWithLock<T>(this Collection<T> toClone)
        {
            // Check if the collection is null, if so just return null.
            if (toClone == null)
            {
                return null;
            }

            // Create a new instance of Collection of type T 
            // which will be used to perform the cloning.
            Collection<T> cloned = new Collection<T>();
            // Locks on the collection instance itself; this only excludes writers that also lock
            // that same instance.
            lock (toClone)
            {
                // Clone the original collection definitely inside the lock,
                // use the for each loop instead of <code>AddRange</code> to avoid serialization.
                foreach (T item in toClone)
                {
                    // Shallow copy: reference-type items are shared between original and clone.
                    cloned.Add(item);
                }
            }

            return cloned;
        }

        /// <summary>
        /// Creates a copy of a list.
        /// <code>
        /// List&lt;T&gt; test = new List&lt;T&gt;().CloneListWithLock();
        /// </code>
        /// The <see cref="List{T}"/> has the <see cref="ExtensionAttribute"/>, and the first
        /// argument of the method also has the <see cref="ExtensionAttribute"/> meaning the usage is 
        /// as if it is an instance method like the example above.         
        /// </summary>
        /// <typeparam name="T">The type of the item of the list.</typeparam>
        /// <param name="toClone">The original list.</param>
        /// <returns>The cloned instance.</returns>
        public static List<T> CloneListWithLock<T>(this List<T> toClone)
        {
            // Check if the list is null, if so just return null.
            if (toClone == null)
            {
                return null;
            }

            // Create a new instance of List of type T, and cloned original list into it.
            List<T> cloned = new List<T>();
            // AddRange copies the items while the lock is held, so the snapshot is consistent for
            // writers using the same lock.
            lock (toClone)
            {
                // Shallow copy; items are not cloned.
                cloned.AddRange(toClone);
            }

            return cloned;
        }

        /// <summary>
        /// Creates a copy of a dictionary.
        /// <code>
        /// Dictionary&lt;T&gt; test = new Dictionary&lt;T&gt;().CloneDictionaryWithLock();
        /// </code>
        /// The <see cref="Dictionary{TKey,TValue}"/> has the <see cref="ExtensionAttribute"/>, and the first
        /// argument of the method also has the <see cref="ExtensionAttribute"/> meaning the usage is 
        /// as if it is an instance method like the example above.         
        /// </summary>
        /// <typeparam name="T">The type of the key and the item (should be the same) of the dictionary.</typeparam>
        /// <param name="toClone">The original dictionary.</param>
        /// <returns>The cloned instance.</returns>
        public static Dictionary<T, T> CloneDictionaryWithLock<T>(this Dictionary<T, T> toClone)
        {
            // Check if the dictionary is null, if so just return null.
            if (toClone == null)
            {
                return null;
            }

            // Create a new instance of Dictionary of type T, and FOR EACH loop within the
            // lock to avoid serialing the dictionary to desearialize it.
            Dictionary<T, T> cloned = new Dictionary<T, T>();
            // Only dictionaries whose key and value types are the same are accepted by this
            // overload.
            lock (toClone)
            {
                foreach (KeyValuePair<T, T> item in toClone)
                {
                    // Add cannot fail on duplicate keys here, since the source dictionary already
                    // guarantees unique keys.
                    cloned.Add(item.Key, item.Value);
                }
            }

            return cloned;
        }

        /// <summary>
        /// Print the collection in a thread safe manner.
        /// <code>
        /// string test = new Collection&lt;T&gt;().PrintCollectionWithLock();
        /// </code>
        /// The <see cref="Collection{T}"/> has the <see cref="ExtensionAttribute"/>, and the first
        /// argument of the method also has the <see cref="ExtensionAttribute"/> meaning the usage is 
        /// as if it is an instance method like the example above.         
        /// </summary>
        /// <typeparam name="T">The container type.</typeparam>
        /// <param name="collection">The collection that will be printed.</param>
        /// <returns>The collection as a string.</returns>
        public static string PrintCollectionWithLock<T>(this Collection<T> collection)
        {
            // Create a new instance of string builder to append the original collection.
            StringBuilder builder = new StringBuilder();
            // Null and empty inputs both yield an empty string rather than null.
            if (collection == null)
            {
                return builder.ToString();
            }

            // Append the collection in a thread safe manner.
            lock (collection)
            {
                // Items are separated by a newline with none after the last; for items 1, 2, 3 the
                // result is three lines with no trailing newline.
                for (int index = 0; index < collection.Count; index++)
                {
                    T item = collection[index];                    
                    // Add a new line character to print a nicer collection.
                    builder.Append(index == collection.Count - 1 
                                    ? $"{item}" 
                                    : $"{item}{Environment.NewLine}");
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Print the list in a thread safe manner.
        /// <code>
        /// string test = new List&lt;T&gt;().PrintListWithLock();
        /// </code>
        /// The <see cref="List{T}"/> has the <see cref="ExtensionAttribute"/>, and the first
        /// argument of the method also has the <see cref="ExtensionAttribute"/> meaning the usage is 
        /// as if it is an instance method like the example above.         
        /// </summary>
        /// <typeparam name="T">The container type.</typeparam>
        /// <param name="list">The list that will be printed.</param>
        /// <returns>The list as a string.</returns>
        public static string PrintListWithLock<T>(this List<T> list)
        {
            // Create a new instance of string builder to append the original list.
            StringBuilder builder = new StringBuilder();
            // Null yields an empty string so callers can log the result unconditionally.
            if (list == null)
            {
                return builder.ToString();
            }

            // Append the list in a thread safe manner.
            lock (list)
            {
                // The Count check on each pass is done inside the lock, so cooperating writers
                // cannot change it mid-loop.
                for (int index = 0; index < list.Count; index++)
                {
                    T item = list[index];
                    // Add a new line character to print a nicer list.
                    builder.Append(index == list.Count - 1 
                                    ? $"{item}" 
                                    : $"{item}{Environment.NewLine}");
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Print the dictionary in a thread safe manner.
        /// <code>
        /// string test = new Dictionary&lt;T&gt;().PrintDictionaryWithLock();
        /// </code>
        /// The <see cref="Dictionary{TKey,TValue}"/> has the <see cref="ExtensionAttribute"/>, and the first
        /// argument of the method also has the <see cref="ExtensionAttribute"/> meaning the usage is 
        /// as if it is an instance method like the example above.         
        /// </summary>
        /// <typeparam name="T">The key and item of the dictionary.</typeparam>
        /// <param name="dictionary">The dictionary that will be printed.</param>
        /// <returns>The dictionary as a string.</returns>
        public static string PrintDictionaryWithLock<T>(this Dictionary<T, T> dictionary)
        {
            // Create a new instance of string builder to append the original dictionary.
            StringBuilder builder = new StringBuilder();
            if (dictionary == null)
            {
                return builder.ToString();
            }

            // Append the dictionary in a thread safe manner.
            lock (dictionary)
            {
                // The flag puts the separator before every entry except the first, so there is no
                // leading or trailing newline.
                bool isFirst = true;
                foreach (KeyValuePair<T, T> keyValue in dictionary)
                {
                    // The first key value just appended the original string without new line.
                    if (isFirst)
                    {
                        // Each entry prints as two lines, for example "Key: a." then "Value: b.".
                        builder.Append($"Key: {keyValue.Key}.{Environment.NewLine}Value: {keyValue.Value}.");
                        isFirst = false;
                    }
                    else
                    {
                        // Appended with new line to print a nicer dictionary.
                        builder.Append($"{Environment.NewLine}Key: {keyValue.Key}.{Environment.NewLine}" +
                                       $"Value: {keyValue.Value}.");
                    }
                }
            }

            return builder.ToString();
        }
    }
}
