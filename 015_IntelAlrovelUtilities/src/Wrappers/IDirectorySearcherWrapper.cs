/*
 * Declares a disposable directory search built on System.DirectoryServices types. Settings such as
 * Filter, PageSize, ReferralChasing and SearchRoot and the list of properties to load come first,
 * then FindAll returns wrapped results.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.DirectoryServices;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IDirectorySearcherWrapper : IDisposable
    {
        List<ISearchResultWrapper> FindAll();
        void AddPropertiesToLoad(string[] newPropertiesToLoad);
        int PageSize { get; set; }
        string Filter { get; set; }
        ReferralChasingOption ReferralChasing { get; set; }
        StringCollection PropertiesToLoad { get; }
        DirectoryEntry SearchRoot { get; set; }
    }
}
