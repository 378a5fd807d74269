using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>A binding list that a grid can sort by any property of its items.</summary>
    [Serializable]
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool isSorted;
        private ListSortDirection sortDirection;
        [NonSerialized]
        private PropertyDescriptor sortProperty;

        public SortableBindingList()
        {
        }

        public SortableBindingList(IList<T> list)
            : base(list)
        {
        }

        protected override bool SupportsSortingCore { get { return true; } }
        protected override bool IsSortedCore { get { return isSorted; } }
        protected override ListSortDirection SortDirectionCore { get { return sortDirection; } }
        protected override PropertyDescriptor SortPropertyCore { get { return sortProperty; } }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            // Items is a List only when the list was built empty or from a List; any other IList
            // leaves the sort doing nothing.
            List<T> items = Items as List<T>;
            if (items == null)
            {
                return;
            }
            // OrderBy is stable, so items with equal keys keep their order. Null keys sort first,
            // and keys that cannot be compared throw.
            IEnumerable<T> sorted = direction == ListSortDirection.Ascending
                ? items.OrderBy(item => prop.GetValue(item))
                : items.OrderByDescending(item => prop.GetValue(item));
            // The query is lazy, so it must be copied out before Clear empties its source.
            List<T> copy = sorted.ToList();
            items.Clear();
            items.AddRange(copy);
            sortProperty = prop;
            sortDirection = direction;
            isSorted = true;
            // Reset makes a bound grid redraw every row.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Removing the sort keeps the items in sorted order and raises no change event.
        /// </summary>
        protected override void RemoveSortCore()
        {
            isSorted = false;
            sortProperty = null;
        }
    }
}
