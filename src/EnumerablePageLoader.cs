/*
 * Page loader over an in-memory sequence: the count enumerates the whole sequence, and each load
 * skips to the start index and copies up to maxItems items into an array.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantenix.Common.Utilities
{
    public class EnumerablePageLoader<T> : IPageLoader<T>
    {
        private readonly IEnumerable<T> _items;

        public EnumerablePageLoader(IEnumerable<T> items)
        {
            _items = items;
        }
        
        public int GetMaxItemCount() => _items.Count();

        /// <summary>
        /// A start index past the end yields an empty array.
        /// </summary>
        IReadOnlyList<T> IPageLoader<T>.Load(int startIndex, int maxItems) => _items
            .Skip(startIndex)
            .Take(maxItems)
            .ToArray();
    }
}
