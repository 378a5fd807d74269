using System.Collections.Generic;
using System.ComponentModel;

namespace JALROTIX.PVcTagEditorPackage.VM
{
    /// <summary>
    /// A binding list that a bound grid can sort by any property of its items (column header
    /// clicks and DataGridView.Sort).
    /// </summary>
    public class BindingListView<T> : BindingList<T>
    {
        private bool m_IsSorted;
        private PropertyDescriptor m_SortProperty;
        private ListSortDirection m_SortDirection;

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        protected override bool IsSortedCore
        {
            get { return m_IsSorted; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return m_SortProperty; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return m_SortDirection; }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            var items = new List<T>(Items);
            Comparer<object> comparer = Comparer<object>.Default;
            items.Sort((a, b) =>
            {
                // Comparer<object>.Default goes through IComparable and orders null before any
                // value, so the property's values must be comparable with each other.
                int order = comparer.Compare(prop.GetValue(a), prop.GetValue(b));
                // List.Sort is not stable, so rows with equal keys may swap places.
                return direction == ListSortDirection.Ascending ? order : -order;
            });
            // Works on Items rather than on the list, so no per-item ListChanged events fire; the
            // single Reset below makes the grid reread every row.
            Items.Clear();
            foreach (T item in items)
            {
                Items.Add(item);
            }
            m_SortProperty = prop;
            m_SortDirection = direction;
            m_IsSorted = true;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Only the sort state is cleared; the items keep their sorted order.
        /// </summary>
        protected override void RemoveSortCore()
        {
            m_IsSorted = false;
            m_SortProperty = null;
        }
    }
}
