/*
 * Holds a non-null Active Directory Forest and, on each FindGlobalCatalog call, wraps the global
 * catalog the forest returns in a new GlobalCatalogWrapper.
 */
using System;
using System.DirectoryServices.ActiveDirectory;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class ForestWrapper : IForestWrapper
    {
        private readonly Forest _forest;

        public ForestWrapper(Forest forest)
        {
            _forest = forest ?? throw new ArgumentNullException("forest");
        }

        public virtual IGlobalCatalogWrapper FindGlobalCatalog()
        {
            return new GlobalCatalogWrapper(_forest.FindGlobalCatalog());
        }
    }
}
