using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.DirectoryServices;

namespace Intel.Alrovel.Utilities.Wrappers
{
    /// <summary>
    /// Holds one DirectorySearcher; properties pass straight through.
    /// </summary>
    public class DirectorySearcherWrapper : IDirectorySearcherWrapper
    {
        private readonly DirectorySearcher _directorySearcher;

        public DirectorySearcherWrapper(DirectorySearcher directorySearcher)
        {
            _directorySearcher = directorySearcher ?? throw new ArgumentNullException("directorySearcher");
        }

        public virtual int PageSize
        {
            get => _directorySearcher.PageSize;
            set => _directorySearcher.PageSize = value;
        }

        public virtual string Filter
        {
            get => _directorySearcher.Filter;
            set => _directorySearcher.Filter = value;
        }

        public virtual ReferralChasingOption ReferralChasing
        {
            get => _directorySearcher.ReferralChasing;
            set => _directorySearcher.ReferralChasing = value;
        }

        public virtual StringCollection PropertiesToLoad => _directorySearcher.PropertiesToLoad;

        public virtual DirectoryEntry SearchRoot
        {
            get => _directorySearcher.SearchRoot;
            set => _directorySearcher.SearchRoot = value;
        }

        public virtual void AddPropertiesToLoad(string[] newPropertiesToLoad)
        {
            _directorySearcher.PropertiesToLoad.AddRange(newPropertiesToLoad);
        }

        public virtual List<ISearchResultWrapper> FindAll()
        {
            var list = new List<ISearchResultWrapper>();
            using (var results = _directorySearcher.FindAll())
            {
                foreach (SearchResult result in results)
                {
                    list.Add(new SearchResultWrapper(result));
                }
            }
            return list;
        }

        public void Dispose()
        {
            _directorySearcher.Dispose();
        }
    }
}
