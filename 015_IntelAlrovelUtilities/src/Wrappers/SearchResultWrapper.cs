/*
 * Holds a non-null directory SearchResult and copies the values of one named property into a new
 * list.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class SearchResultWrapper : ISearchResultWrapper
    {
        private readonly SearchResult _searchResult;

        public SearchResultWrapper(SearchResult searchResult)
        {
            _searchResult = searchResult ?? throw new ArgumentNullException("searchResult");
        }

        public virtual List<object> GetItemByString(string itemName)
        {
            // A property name that isn't in the result yields an empty collection, so the method
            // returns an empty list rather than null.
            var resultPropertyValueCollection = _searchResult.Properties[itemName];
            var list = new List<object>();
            // Values are copied in the order the collection holds them.
            foreach (object item in resultPropertyValueCollection)
            {
                list.Add(item);
            }
            return list;
        }
    }
}
