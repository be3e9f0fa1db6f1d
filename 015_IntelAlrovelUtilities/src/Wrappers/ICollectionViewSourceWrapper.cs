/*
 * Declares getting the default collection view for a source object.
 */
namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface ICollectionViewSourceWrapper
    {
        ICollectionViewWrapper GetDefaultView(object source);
    }
}
