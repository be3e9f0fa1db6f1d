/*
 * Declares getting a directory searcher from a global catalog wrapper.
 */
namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IGlobalCatalogWrapper
    {
        IDirectorySearcherWrapper GetDirectorySearcher();
    }
}
