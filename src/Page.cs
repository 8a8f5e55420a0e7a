/*
 * A slice of a larger sequence that remembers its starting offset, so items are indexed by their
 * position in the whole sequence.
 */
using System.Collections;
using System.Collections.Generic;
using Lantenix.Common.ExtensionMethods;

namespace Lantenix.Common.Utilities
{
    public class Page<T> : IReadOnlyList<T>
    {
        public Page(IReadOnlyList<T> items, int offset)
        {
            Items = items;
            Offset = offset;
        }

        /// <summary>
        /// With offset 20 and 10 items, this reads "items 20 to 29".
        /// </summary>
        public override string ToString() => $"{GetType().GetFriendlyName()} with items {Offset} to {Offset + Count - 1}";

        public int Count => Items.Count;
        
        /// <summary>
        /// The index is absolute: with offset 20, this[20] is the first item and this[0] is out of
        /// range.
        /// </summary>
        public T this[int index] => Items[index - Offset];
        public IReadOnlyList<T> Items { get; }
        public int Offset { get; }

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
