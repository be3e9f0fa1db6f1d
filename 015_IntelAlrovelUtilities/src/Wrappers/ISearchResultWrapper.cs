/*
 * Declares getting the values of a named item as a list.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface ISearchResultWrapper
    {
        List<object> GetItemByString(string itemName);
    }
}
