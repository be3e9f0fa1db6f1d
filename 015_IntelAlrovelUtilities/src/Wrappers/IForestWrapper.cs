/*
 * Declares finding a global catalog, returned as an IGlobalCatalogWrapper.
 */
namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IForestWrapper
    {
        IGlobalCatalogWrapper FindGlobalCatalog();
    }
}
