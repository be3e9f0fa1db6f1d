/*
 * Forwards filtering, sorting and refresh calls to the non-null ICollectionView given to its
 * constructor.
 */
using System;
using System.ComponentModel;

using Intel.Alrovel.Utilities.Wrappers;

namespace Intel.Alrovel.Utilities.Wrappers
{
	public class CollectionViewWrapper : ICollectionViewWrapper
	{
		private readonly ICollectionView _collectionView;

	    public CollectionViewWrapper(ICollectionView collectionView)
		{
			_collectionView = collectionView ?? throw new ArgumentNullException("collectionView");
		}

	    public virtual Predicate<object> Filter
	    {
	        get => _collectionView.Filter;
	        set => _collectionView.Filter = value;
	    }

		public virtual void Sort(string column, ListSortDirection direction)
		{
			// Clearing first makes the view sort by this one column only; any earlier sort keys
			// are dropped.
			_collectionView.SortDescriptions.Clear();
			_collectionView.SortDescriptions.Add(new SortDescription(column, direction));
		}

		/// <summary>
		/// Re-applies the current filter and sort, for instance after a predicate's inputs change.
		/// </summary>
		public virtual void Refresh()
		{
			_collectionView.Refresh();
		}
	}
}
