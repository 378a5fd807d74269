using System.Collections.Generic;
using System.Linq;
using ElnoVan;
using Xunit;

namespace ElnoVan.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void ManyToOneDictionary_ValueKeysListsEveryKeyOfAValue()
        {
            var map = new ManyToOneDictionary<string, int>();
            map.Add("a", 1);
            map.Add("b", 1);
            map.Add("c", 2);

            // ValueKeys is read through the interface the map implements.
            IManyToOneDictionary<string, int> many = map;
            // Sorted so the test doesn't rely on the order a value's keys are kept in.
            Assert.Equal(new[] { "a", "b" }, Sorted(many.ValueKeys[1]));

            // Removing a key must also drop it from its value's key list.
            map.Remove("a");
            Assert.Equal(new[] { "b" }, Sorted(many.ValueKeys[1]));
        }

        [Fact]
        public void RandomAccessQueue_IndexOfCountsFromTheHeadAfterTheStorageWraps()
        {
            var queue = new RandomAccessQueue<int>(4);
            for (int i = 1; i <= 4; i++)
                queue.Enqueue(i);
            queue.Dequeue();
            queue.Dequeue();
            queue.Enqueue(5);
            queue.Enqueue(6);

            // The queue now holds 3 4 5 6, with 5 and 6 wrapped to the front of the array.
            Assert.Equal(0, queue.IndexOf(3));
            Assert.Equal(3, queue.IndexOf(6));
            Assert.Equal(-1, queue.IndexOf(1));
            // Removing 5 shifts 6 one place toward the head, so its index goes from 3 to 2.
            Assert.True(queue.Remove(5));
            Assert.Equal(2, queue.IndexOf(6));
        }

        [Fact]
        public void RandomAccessQueue_EnumeratesToTheItemInTheLastSlotAndTakesAnItemAtTheEnd()
        {
            var queue = new RandomAccessQueue<int>(4);
            for (int i = 1; i <= 4; i++)
                queue.Enqueue(i);
            queue.Dequeue();
            queue.Enqueue(5);

            // 2 3 4 5, with 5 in the array's last slot: the queue's own enumerator stops there
            // (TakeWhile walks it, and bounds it).
            Assert.Equal(new[] { 2, 3, 4, 5 }, queue.TakeWhile((item, i) => i < 6));

            // Insert at index 0 must work on a queue made with the default capacity and no items.
            var empty = new RandomAccessQueue<int>();
            empty.Insert(0, 7);
            Assert.Equal(new[] { 7 }, empty);
        }

        [Fact]
        public void BinarySearch_InAnEmptyListOrRangeGivesTheInsertionPoint()
        {
            IList<int> none = new List<int>();
            // ~0 is -1: an empty list gives insertion point 0.
            Assert.Equal(~0, none.BinarySearch(5));

            IList<int> list = new List<int> { 1, 3 };
            // A zero-length range starting at index 2 gives its start as the insertion point, ~2.
            Assert.Equal(~2, list.BinarySearch(2, 0, 5, (a, b) => a.CompareTo(b)));
        }

        [Fact]
        public void ReadOnlySortedList_ShowsTheWrappedListInKeyOrder()
        {
            var list = new SortedList<ushort, string> { { 20, "b" }, { 10, "a" } };
            var view = new ReadOnlySortedList<ushort, string>(list);
            // Added after the view was made, so the view reads the live list rather than a
            // snapshot.
            list.Add(15, "c");

            Assert.Equal(new ushort[] { 10, 15, 20 }, view.Keys);
            Assert.Equal(1, view.IndexOfKey(15));
            Assert.Equal("c", view.Values[1]);
            // Writes through the IDictionary interface are refused by the view.
            Assert.Throws<System.NotSupportedException>(() => ((IDictionary<ushort, string>)view).Add(1, "x"));
        }

        private static List<string> Sorted(IEnumerable<string> items)
        {
            var list = new List<string>(items);
            list.Sort();
            return list;
        }
    }
}
