/*
 * Holds a non-null GlobalCatalog and hands out a DirectorySearcherWrapper around the searcher it
 * returns, which completes the chain from ForestWrapperProvider through ForestWrapper to searches
 * against the global catalog.
 */
using System;
using System.DirectoryServices.ActiveDirectory;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class GlobalCatalogWrapper : IGlobalCatalogWrapper
    {
        private readonly GlobalCatalog _globalCatalog;

        public GlobalCatalogWrapper(GlobalCatalog globalCatalog)
        {
            _globalCatalog = globalCatalog ?? throw new ArgumentNullException("globalCatalog");
        }

        public virtual IDirectorySearcherWrapper GetDirectorySearcher()
        {
            return new DirectorySearcherWrapper(_globalCatalog.GetDirectorySearcher());
        }
    }
}
