using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>
    /// This class contains useful methods to manipulate collections (IEnumerable, IList, IDictionary, etc).
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors", Justification = "Provides extension methods for IEnumerable.")]
    public static class Collections
    {
        /// <summary>
        /// Compares item collections
        /// </summary>
        /// <typeparam name="T">Type of item in collection to be compared</typeparam>
        /// <param name="collA">Collection to be compared</param>
        /// <param name="collB">Collection to be compared</param>
        /// <param name="itemsInAonly">Output list of items in set A but not in B</param>
        /// <param name="itemsInBonly">Output list of items in set B but not in A</param>
        /// <param name="itemsInCommon">Output list of items in set A and B</param>
        /// <param name="comparer">Item comparer for specific T type</param>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#", Justification = "Required out parameter.")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#", Justification = "Required out parameter.")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "0#", Justification = "Required out parameter.")]
        public static void Compare<T>(this IEnumerable<T> collA, IEnumerable<T> collB, out IList<T> itemsInAonly, out IList<T> itemsInBonly, out IList<T> itemsInCommon, IEqualityComparer<T> comparer)
        {
            // The supplied comparer decides equality, so items that the comparer treats as equal
            // share one entry and are reported once.
            Dictionary<T, AppearsInCollection> map = new Dictionary<T, AppearsInCollection>(comparer);

            if (collA != null)
            {
                // A first pass records membership only; duplicates inside collA are collapsed into
                // a single entry.
                foreach (T item in collA)
                    if (!map.ContainsKey(item))
                        map[item] = new AppearsInCollection(true, false);
            }

            if (collB != null)
            {
                foreach (T item in collB)
                {
                    // An item seen in A only gets its B flag set here; an item new to B is
                    // recorded as B-only.
                    if (!map.ContainsKey(item))
                        map[item] = new AppearsInCollection(false, true);
                    else
                        map[item].appearsInB = true;
                }
            }

            itemsInAonly = new List<T>();
            itemsInBonly = new List<T>();
            itemsInCommon = new List<T>();

            // Walking collA again keeps the output order of the source instead of the dictionary
            // order. isReported stops a duplicate from being added twice, so A = {x, x, y} with B
            // = {y} gives Aonly {x} and Common {y}.
            if (collA != null)
            {
                foreach (T item in collA)
                {
                    if (!map[item].isReported)
                    {
                        if (map[item].appearsInB)
                            itemsInCommon.Add(item);
                        else
                            itemsInAonly.Add(item);

                        map[item].isReported = true;
                    }
                }
            }

            if (collB != null)
            {
                // Common items were already reported in the A pass, so only B-only items are added
                // here, in the order they appear in collB.
                foreach (T item in collB)
                {
                    if (!map[item].isReported)
                    {
                        if (!map[item].appearsInA)
                            itemsInBonly.Add(item);

                        map[item].isReported = true;
                    }
                }
            }
        }

        /// <summary>
        /// Class to mark collection membership
        /// </summary>
        internal class AppearsInCollection
        {
            /// <summary>
            /// Per-item state for Compare: which inputs hold the item and whether it has already
            /// gone into an output list.
            /// </summary>
            public bool appearsInA;
            public bool appearsInB;
            public bool isReported;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="appearsInA">True if in first collection</param>
            /// <param name="appearsInB">True if in second collection</param>
            public AppearsInCollection(bool appearsInA, bool appearsInB)
            {
                this.appearsInA = appearsInA;
                this.appearsInB = appearsInB;
                this.isReported = false;
            }
        }

        #region Replace/Remove IEnumerable Extension Methods

        /// <summary>Determines whether a sequence contains any elements that meet a specified condition.</summary>
        /// <returns>true if the source sequence contains any elements that meet the condition; otherwise, false.</returns>
        /// <param name="source">The System.Collections.Generic.IEnumerable{T} whose elements to apply the predicate to.</param>
        /// <param name="predicate">The function to test each element for a condition.</param>
        /// <typeparam name="T">The type of the elements of source.</typeparam>
        /// <exception cref="System.ArgumentNullException">source or predicate is null.</exception>
        public static bool Contains<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            // Delegates null checks to IndexOfFirst, so null source or predicate throws there.
            return IndexOfFirst(source, predicate) != -1;
        }

        /// <summary>Returns the index position of the first item that meets a specified condition, if it is found; otherwise, -1.</summary>
        /// <returns>The index of the first element that meets specified condition; otherwise, -1.</returns>
        /// <param name="source">The System.Collections.Generic.IEnumerable{T} whose elements to check against the predicate.</param>
        /// <param name="predicate">The function to test each element for a condition.</param>
        /// <typeparam name="T">The type of the elements of source.</typeparam>
        /// <exception cref="System.ArgumentNullException">source or predicate is null.</exception>
        public static int IndexOfFirst<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            Utility.VerifyParamNotNull(source, "source");
            Utility.VerifyParamNotNull(predicate, "predicate");

            bool found = false;
            int i = 0;
            // The index counts enumeration steps, so it only matches a list position when the
            // source enumerates in index order.
            foreach (T element in source)
            {
                if (predicate(element) == true)
                {
                    found = true;
                    break;
                }
                i++;
            }

            if(found == false)
                return -1;
            else
                return i;
        }

        /// <summary>Replaces one item in a collection (which must be an System.Collections.Generic.IList{T}) with another.</summary>
        /// <returns>true if the replacement was made; otherwise, false.</returns>
        /// <param name="coll">The collection to perform the replacement on.</param>
        /// <param name="predicate">The function to test each element of the collection for a condition.</param>
        /// <param name="newItem">The new item to put in place of the old item.</param>
        /// <typeparam name="T">The type of the elements of coll.</typeparam>
        /// <exception cref="System.ArgumentNullException">coll or predicate is null.</exception>
        public static bool Replace<T>(this ICollection<T> coll, Func<T, bool> predicate, T newItem)
        {
            Utility.VerifyParamNotNull(coll, "coll");
            Utility.VerifyParamNotNull(predicate, "predicate");

            bool replaced = false;

            // Only a concrete List<T> keeps the position of the replaced item; any other
            // collection removes the match and appends the new item at the end.
            List<T> list = coll as List<T>;
            if (list != null)
            {
                int i = Collections.IndexOfFirst(list, predicate);
                if (i >= 0)
                {
                    // RemoveAt and then Insert at the same index keeps the neighbours in place, so
                    // replacing the second item of {a, b, c} gives {a, new, c}.
                    list.RemoveAt(i);
                    list.Insert(i, newItem);

                    replaced = true;
                }
            }
            else
            {
                if (coll.RemoveFirst(predicate))
                {
                    coll.Add(newItem);
                    replaced = true;
                }
            }

            return replaced;
        }

        /// <summary>
        /// Replaces the first item, if any, with an item that meets a specified condition with another item;
        /// if there is no such item, the new item is simply added to the end of the collection.
        /// </summary>
        /// <returns>true if an item was replaced; false if no item was replaced or one was added instead.</returns>
        /// <param name="coll">The collection to perform the replacement on.</param>
        /// <param name="predicate">The function to test each element of the collection for a condition.</param>
        /// <param name="newItem">The new item to put in place of the old item.</param>
        /// <typeparam name="T">The type of the elements of coll.</typeparam>
        /// <exception cref="System.ArgumentNullException">coll or predicate is null.</exception>
        public static bool ReplaceOrAdd<T>(this ICollection<T> coll, Func<T, bool> predicate, T newItem)
        {
            Utility.VerifyParamNotNull(coll, "coll");
            Utility.VerifyParamNotNull(predicate, "predicate");

            bool replaced = false;

            // Unlike Replace, this takes any IList<T>, so position is kept for arrays and other
            // list types too.
            IList<T> list = coll as IList<T>;
            if (list != null)
            {
                int i = Collections.IndexOfFirst(list, predicate);
                if (i >= 0)
                {
                    list.RemoveAt(i);
                    list.Insert(i, newItem);
                    replaced = true;
                }
                else
                    list.Add(newItem);
            }
            else
            {
                // On a non-list collection the new item is always added, whether or not a match
                // was removed; the return value only reports the removal.
                if (coll.RemoveFirst(predicate))
                    replaced = true;

                coll.Add(newItem);
            }

            return replaced;
        }

        /// <summary>Removes the first item in a collection that meets a specified condition.</summary>
        /// <returns>true if an item was removed; or false if no item met the specified predicate.</returns>
        /// <param name="source">The collection to remove an item from.</param>
        /// <param name="predicate">The function to test each element of the collection for a condition.</param>
        /// <typeparam name="T">The type of the elements of coll.</typeparam>
        /// <exception cref="System.ArgumentNullException">coll or predicate is null.</exception>
        public static bool RemoveFirst<T>(this ICollection<T> source, Func<T, bool> predicate)
        {
            // There are no null checks here, so a null source or predicate fails on first use
            // instead of raising ArgumentNullException.
            bool removed = false;

            bool itemFound = false;
            T item = default(T);
            // The match is found first and removed after the loop, because changing a collection
            // during foreach throws.
            foreach (T element in source)
            {
                if (predicate(element) == true)
                {
                    item = element;
                    itemFound = true;
                    break;
                }
            }

            if (itemFound == true)
            {
                // Remove takes out the first element that is Equals to the match, which can be an
                // earlier equal item rather than the one the predicate found.
                removed = source.Remove(item);
            }

            return removed;
        }

        #endregion
    }
}
