using System.Collections.Generic;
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

            IManyToOneDictionary<string, int> many = map;
            Assert.Equal(new[] { "a", "b" }, Sorted(many.ValueKeys[1]));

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
            Assert.True(queue.Remove(5));
            Assert.Equal(2, queue.IndexOf(6));
        }

        [Fact]
        public void ReadOnlySortedList_ShowsTheWrappedListInKeyOrder()
        {
            var list = new SortedList<ushort, string> { { 20, "b" }, { 10, "a" } };
            var view = new ReadOnlySortedList<ushort, string>(list);
            list.Add(15, "c");

            Assert.Equal(new ushort[] { 10, 15, 20 }, view.Keys);
            Assert.Equal(1, view.IndexOfKey(15));
            Assert.Equal("c", view.Values[1]);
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
