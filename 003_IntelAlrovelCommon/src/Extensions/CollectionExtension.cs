using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Intel.Alrovel.Common.Extensions
{
    /// <summary>
    ///     Represents a CollectionExtension
    /// </summary>
    public class CollectionExtension
    {
        /// <summary>
        /// Clone the list of a Collection.
        /// </summary>
        /// <typeparam name="T">The class type of the collection.</typeparam>
        /// <param name="oldList">Is the current list collection.</param>
        /// <returns>Return a clone of the collection.</returns>
        public static Collection<T> CloneList<T>(Collection<T> oldList)
        {
            // The clone is a deep copy through JSON, so only members Json.NET serializes survive
            // and T needs a type it can rebuild.
            var serialized = JsonConvert.SerializeObject(oldList);

            // A null input serializes to "null" and comes back as null.
            return JsonConvert.DeserializeObject<Collection<T>>(serialized);
        }
    }
}
