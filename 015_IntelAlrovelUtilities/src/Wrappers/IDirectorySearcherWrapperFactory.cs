/*
 * Declares a single method that creates an IDirectorySearcherWrapper.
 */
namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IDirectorySearcherWrapperFactory
    {
        IDirectorySearcherWrapper Create();
    }
}
