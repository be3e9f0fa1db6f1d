/*
 * Declares getting the current forest, returned as an IForestWrapper.
 */
namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IForestWrapperProvider
    {
        IForestWrapper GetCurrentForest();
    }
}
