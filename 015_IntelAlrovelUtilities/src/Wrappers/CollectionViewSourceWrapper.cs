/*
 * Returns the WPF default collection view for a source object, wrapped so callers work through
 * ICollectionViewWrapper.
 */
using System.Windows.Data;

using Intel.Alrovel.Utilities.Wrappers;

namespace Intel.Alrovel.Utilities.Wrappers
{
	public class CollectionViewSourceWrapper : ICollectionViewSourceWrapper
	{
		public virtual ICollectionViewWrapper GetDefaultView(object source)
		{
			return new CollectionViewWrapper(CollectionViewSource.GetDefaultView(source));
		}
	}
}
