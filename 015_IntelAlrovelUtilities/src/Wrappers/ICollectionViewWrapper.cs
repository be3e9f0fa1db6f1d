/*
 * Declares sorting a view by column name and direction, filtering by predicate, and refreshing.
 */
using System;
using System.ComponentModel;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface ICollectionViewWrapper
    {
        void Sort(string column, ListSortDirection direction);
        Predicate<object> Filter { get; set; }
        void Refresh();
    }
}
