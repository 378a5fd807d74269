namespace ElnoVan
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Extension methods for <see cref="IList{T}"/>
    /// </summary>
    /// <remarks>
    /// Extensions provided in this class include experimental algorithms and standard algorithms that are missing in the CLR.
    /// </remarks>
    public static class ListExtensions
    {
        /// <summary>
        /// Performs a binary search for the provided value.
        /// </summary>
        /// <typeparam name="T">Types of items in the list</typeparam>
        /// <param name="list"></param>
        /// <param name="item">Item to find</param>
        /// <returns>The index of the item, or the index of the bitwise complement of the index of the next element larger than item.</returns>
        public static int BinarySearch<T>(this IList<T> list, T item)
        {
            // The default comparer can only order items of a comparable type, so this fails early
            // with a clear message rather than inside the search.
            if (!(item is IComparable || item is IComparable<T>))
            {
                throw new InvalidOperationException("item is not comparable");
            }

            // Searches the whole list; the list must already be sorted by the same ordering.
            return list.BinarySearch(0, list.Count, item, Comparer<T>.Default.Compare);
        }

        /// <summary>
        /// Performs a binary search for the provided value.
        /// </summary>
        /// <typeparam name="T">Types of items in the list</typeparam>
        /// <param name="list"></param>
        /// <param name="item">Item to find</param>
        /// <param name="comparer">Comparer to use</param>
        /// <returns>The index of the item, or the index of the bitwise complement of the index of the next element larger than item.</returns>
        public static int BinarySearch<T>(this IList<T> list, T item, IComparer<T> comparer)
        {
            return list.BinarySearch(0, list.Count, item, comparer.Compare);
        }

        /// <summary>
        /// Performs a binary search for the provided value.
        /// </summary>
        /// <typeparam name="T">Types of items in the list</typeparam>
        /// <param name="list"></param>
        /// <param name="item">Item to find</param>
        /// <param name="comparison">Comparison to use</param>
        /// <returns>The index of the item, or the index of the bitwise complement of the index of the next element larger than item.</returns>
        public static int BinarySearch<T>(this IList<T> list, T item, Comparison<T> comparison)
        {
            return list.BinarySearch(0, list.Count, item, comparison);
        }

        /// <summary>
        /// Performs a binary search for the provided value.
        /// </summary>
        /// <typeparam name="T">Types of items in the list</typeparam>
        /// <param name="list"></param>
        /// <param name="index">Index to start at</param>
        /// <param name="count">Number of elements to consider</param>
        /// <param name="item">Item to find</param>
        /// <param name="comparison">Comparison to use</param>
        /// <returns>The index of the item, or the index of the bitwise complement of the index of the next element larger than item.</returns>
        public static int BinarySearch<T>(
            this IList<T> list,
            int index,
            int count,
            T item,
            Comparison<T> comparison)
        {
            // Searches the half-open range [index, index + count). The range must be sorted by
            // comparison, or the result is undefined.
            T val;
            int iMid, iCompare;
            int max;

            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "index is less than 0");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "count is less than 0");
            }

            if (comparison == null)
            {
                throw new ArgumentNullException("comparer", "comparer is null");
            }

            // An index equal to Count is allowed, so an empty range at the end of the list, or an
            // empty list, returns the complement of the insertion point.
            if (index > list.Count)
            {
                throw new ArgumentOutOfRangeException("index", "index is beyond the bounds of the list");
            }

            if (index + count > list.Count)
            {
                throw new ArgumentOutOfRangeException("count", "count + index > list.Count");
            }

            // max is exclusive. While searching, the item can only lie in [index, max).
            max = index + count;

            while (index < max)
            {
                // Taking half the distance avoids the overflow that index + max could hit on very
                // large ranges. For example, index 4 and max 9 give iMid 6.
                iMid = index + ((max - index) >> 1);
                val = list[iMid];

                iCompare = comparison(item, val);

                if (iCompare == 0)
                {
                    // If equal items are present, this returns whichever one the halving reaches
                    // first, not necessarily the first one.
                    return iMid;
                }

                if (iCompare < 0)
                {
                    // The item is smaller than val, so iMid is excluded and becomes the new
                    // exclusive upper bound.
                    max = iMid;
                }
                else
                {
                    index = iMid + 1;
                }
            }

            // When the loop ends, index is where the item would be inserted. Searching 4 in [1, 3,
            // 5] ends with index 2 and returns ~2 = -3. Callers recover the insertion point with
            // ~result.
            return ~index;
        }

        /// <summary>
        /// Sorts the list using the QuickSort algorithm
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        public static void QuickSort<T>(this IList<T> list)
        {
            list.QuickSort(Comparer<T>.Default);
        }

        /// <summary>
        /// Sorts the list using the QuickSort algorithm
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="comparer"></param>
        public static void QuickSort<T>(this IList<T> list, IComparer<T> comparer)
        {
            list.QuickSort(comparer.Compare);
        }

        /// <summary>
        /// Sorts the list using the QuickSort algorithm
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="comparison"></param>
        public static void QuickSort<T>(this IList<T> list, Comparison<T> comparison)
        {
            // The sort writes back through the indexer, so a read-only list is rejected before any
            // element moves.
            if (list.IsReadOnly)
            {
                throw new ArgumentException("list cannot be read only", "list");
            }

            // endIndex is inclusive. An empty list passes -1, and the helper returns at once.
            QuickSort(list, comparison, 0, list.Count - 1);
        }

        /// <summary>
        /// Private helper method for <see cref="QuickSort{T}(IList{T},Comparison{T})"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="comparison"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        private static void QuickSort<T>(IList<T> list, Comparison<T> comparison, int startIndex, int endIndex)
        {
            // Hole-style partition. Copying out the pivot leaves a hole at endIndex. Each scan
            // moves one element into the current hole, and the hole moves to where that element
            // came from.
            T pivot;
            int i;
            int j;

            // Ranges of zero or one element are already sorted.
            if (endIndex <= startIndex)
            {
                return;
            }

            pivot = list[endIndex];
            i = startIndex;
            j = endIndex;

            while (i < j)
            {
                // Skip elements that are not greater than the pivot. They stay on the left side.
                while (comparison(pivot, list[i]) >= 0 && i < j)
                {
                    i++;
                }

                if (i < j)
                {
                    // list[i] is greater than the pivot, so it fills the hole at j. The hole is
                    // now at i.
                    list[j] = list[i];
                    j--;
                }

                // Skip elements that are not smaller than the pivot. They stay on the right side.
                while (comparison(pivot, list[j]) <= 0 && i < j)
                {
                    j--;
                }

                if (i < j)
                {
                    // list[j] is smaller than the pivot, so it fills the hole at i. The hole is
                    // back at j.
                    list[i] = list[j];
                    i++;
                }
            }

            // If i is still endIndex, no element was moved, and that slot still holds the pivot.
            if (i != endIndex)
            {
                list[i] = pivot;
            }

            // The pivot now sits at i. Everything before it compares not greater than the pivot,
            // and everything after it compares not smaller.
            QuickSort(list, comparison, startIndex, i - 1);
            QuickSort(list, comparison, i, endIndex);
        }

        /// <summary>
        /// Sorts the list using the InsertionSort algorithm
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        public static void InsertionSort<T>(this IList<T> list)
        {
            list.InsertionSort(Comparer<T>.Default);
        }

        /// <summary>
        /// Sorts the list using the InsertionSort algorithm
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="comparer"></param>
        public static void InsertionSort<T>(this IList<T> list, IComparer<T> comparer)
        {
            list.InsertionSort(comparer.Compare);
        }

        /// <summary>
        /// Sorts the list using the InsertionSort algorithm
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="comparison"></param>
        public static void InsertionSort<T>(this IList<T> list, Comparison<T> comparison)
        {
            int j;

            if (list.IsReadOnly)
            {
                throw new ArgumentException("list cannot be read only", "list");
            }

            // Invariant: list[0..i-1] is sorted at the start of each pass.
            for (int i = 1; i < list.Count; i++)
            {
                // An element that is already not smaller than its predecessor stays in place, so
                // sorted input costs one comparison per element.
                if (comparison(list[i - 1], list[i]) > 0)
                {
                    j = i - 1;

                    T value = list[i];

                    // A do-while is enough here because list[i - 1] is already known to be larger.
                    // At least one shift is always needed.
                    do
                    {
                        list[j + 1] = list[j];
                        j--;
                    }
                    while (j >= 0 && comparison(value, list[j]) < 0);

                    list[j + 1] = value;
                }
            }
        }
        /// <summary>
        /// Sorts the list using the MergeSort algorithm
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        public static void MergeSort<T>(this IList<T> list)
        {
            list.MergeSort(Comparer<T>.Default);
        }

        /// <summary>
        /// Sorts the list using the MergeSort algorithm
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="comparer"></param>
        public static void MergeSort<T>(this IList<T> list, IComparer<T> comparer)
        {
            list.MergeSort(comparer.Compare);
        }

        /// <summary>
        /// Sorts the list using the MergeSort algorithm
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="comparison"></param>
        public static void MergeSort<T>(this IList<T> list, Comparison<T> comparison)
        {
            if (list.IsReadOnly)
            {
                throw new ArgumentException("list cannot be read only", "list");
            }

            // Returning here also keeps the helper from being called with an inverted range.
            if (list.Count <= 1)
            {
                return;
            }

            // One scratch array is allocated up front and reused at every recursion level.
            var buffer = new T[list.Count];

            // The list itself is the final output. The recursion swaps the roles of buffer and
            // output at each level, so each level's sorted halves land where the level above reads
            // them.
            MergeSort(list, comparison, 0, list.Count - 1, buffer, list);
        }

        /// <summary>
        /// Sorts [startIndex, endIndex] of list into output, using buffer to hold the two sorted
        /// halves. The range must hold at least two elements.
        /// </summary>
        private static void MergeSort<T>(
            IList<T> list,
            Comparison<T> comparison,
            int startIndex,
            int endIndex,
            IList<T> buffer,
            IList<T> output)
        {
            // For example, 0..4 gives middle 2: left half 0..2, right half 3..4. Merge recomputes
            // the same middle, so the two must stay identical.
            int middle = (endIndex + startIndex) / 2;

            if (middle == startIndex)
            {
                // A one-element half is sorted as it is, so it is copied straight into buffer.
                buffer[startIndex] = list[startIndex];
            }
            else
            {
                // Roles swapped: the recursive call writes its sorted result into this level's
                // buffer.
                MergeSort(list, comparison, startIndex, middle, output, buffer);
            }

            middle++;

            if (middle == endIndex)
            {
                buffer[endIndex] = list[endIndex];
            }
            else
            {
                MergeSort(list, comparison, middle, endIndex, output, buffer);
            }

            // Both halves now sit sorted in buffer. They are merged into output.
            Merge(buffer, comparison, startIndex, endIndex, output);
        }

        /// <summary>
        /// Merges the sorted halves [startIndex, middle] and [middle + 1, endIndex] of list into
        /// output at the same indexes.
        /// </summary>
        private static void Merge<T>(
            IList<T> list,
            Comparison<T> comparison,
            int startIndex,
            int endIndex,
            IList<T> output)
        {
            int left = startIndex;
            int middle = (endIndex + startIndex) / 2;
            int right = middle + 1;

            for (int index = startIndex; index <= endIndex; index++)
            {
                // Once the right half is used up, the rest comes from the left half.
                if (right > endIndex)
                {
                    output[index] = list[left];
                    left++;
                }
                else if (left > middle)
                {
                    output[index] = list[right];
                    right++;
                }
                else if (comparison(list[left], list[right]) <= 0)
                {
                    output[index] = list[left];
                    left++;
                }
                else
                {
                    output[index] = list[right];
                    right++;
                }
            }
        }

        /// <summary>
        /// Copies part of the list to another list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sourceList">Source list</param>
        /// <param name="sourceIndex">Index to start copying from</param>
        /// <param name="destinationList">Destination list</param>
        /// <param name="destinationIndex">Index to start copying to</param>
        /// <param name="length">Length to copy</param>
        public static void CopyTo<T>(
            this IList<T> sourceList,
            int sourceIndex,
            IList<T> destinationList,
            int destinationIndex,
            int length)
        {
            // No bounds are checked here. An index outside either list surfaces as that list's
            // indexer exception. Elements are copied in ascending offset order.
            for (int offset = 0; offset < length; offset++)
            {
                destinationList[destinationIndex + offset] = sourceList[sourceIndex + offset];
            }
        }

        /// <summary>
        /// Short hand for determining of two collections are "equal", ie, the collections are the same size
        /// and each element in one of the collections is equal to an element in the second collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="first">Collection to compare</param>
        /// <param name="second">Collection to compare</param>
        /// <returns>True if the collections are equal, false otherwise.</returns>
        /// <remarks>If two collections are of unequal length, then they are not equal.  All elements are compared
        /// in the order they appear in the collection.</remarks>
        /// <example>
        /// assert.IsTrue({1, 2, 3}.ArrayEquals({1, 2, 3}));
        /// assert.IsFalse({1, 2}.ArrayEquals({3, 4}));
        /// assert.IsFalse({1}.ArrayEquals({1, 2}))
        /// </example>
        public static bool ArrayEquals<T>(
            this ICollection<T> first,
            ICollection<T> second)
        {
            return first.ArrayEquals(second, EqualityComparer<T>.Default);
        }

        /// <summary>
        /// Short hand for determining of two collections are "equal", ie, the collections are the same size
        /// and each element in one of the collections is equal to an element in the second collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="first">Collection to compare</param>
        /// <param name="second">Collection to compare</param>
        /// <param name="comparer">Comparer to use</param>
        /// <returns>True if the collections are equal, false otherwise.</returns>
        /// <remarks>If two collections are of unequal length, then they are not equal.  All elements are compared
        /// in the order they appear in the collection.</remarks>
        public static bool ArrayEquals<T>(
            this ICollection<T> first,
            ICollection<T> second,
            IEqualityComparer<T> comparer)
        {
            // This covers the same instance being passed twice.
            if (first.RefEquals(second))
            {
                return true;
            }

            if (first.IsNull() || second.IsNull())
            {
                return false;
            }

            // With equal counts, both enumerators run out together. That makes the && in the loop
            // condition enough to compare every pair.
            if (first.Count != second.Count)
            {
                return false;
            }

            IEnumerator<T> firstEnumerator = first.GetEnumerator();
            IEnumerator<T> secondEnumerator = second.GetEnumerator();

            try
            {
                // Elements are paired by enumeration order, so equal contents in a different order
                // compare as unequal.
                while (firstEnumerator.MoveNext() && secondEnumerator.MoveNext())
                {
                    if (!comparer.Equals(firstEnumerator.Current, secondEnumerator.Current))
                    {
                        return false;
                    }
                }

                return true;
            }
            finally
            {
                // The finally block releases both enumerators on every path, including the early
                // false return.
                if (firstEnumerator.IsNotNull())
                {
                    firstEnumerator.Dispose();
                }

                if (secondEnumerator.IsNotNull())
                {
                    secondEnumerator.Dispose();
                }
            }
        }
    }
}
