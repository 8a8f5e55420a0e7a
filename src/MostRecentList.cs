/*
 * Immutable bounded history: Append returns a new list holding at most size items, the newest
 * ones, in insertion order, and leaves the original unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Lantenix.Common.ExtensionMethods;

namespace Lantenix.Common.Utilities
{
    public class MostRecentList<T> : IEnumerable<T>
    {
        private readonly IReadOnlyCollection<T> _items;
        private readonly int _size;

        public MostRecentList(int size)
            : this(new T[] { }, size)
        {
        }

        public MostRecentList(IReadOnlyCollection<T> items, int size)
        {
            _items = items;
            _size = size;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            // One item per line.
            return _items.Select(item => $"{item}").Join("\n");
        }

        public MostRecentList<T> Append(T item)
        {
            // With size 3 holding a, b, c, TakeLast(2) keeps b and c, and appending d gives b, c,
            // d. A size of 1 or less keeps only the new item.
            return new MostRecentList<T>(_items.TakeLast(_size - 1).Append(item).ToImmutableArray(), _size);
        }
    }
}
