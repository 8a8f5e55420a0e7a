/*
 * Page loader over a queryable source: the count and each page are separate queries, with Skip and
 * Take applied to the query before results become an array.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantenix.Common.Utilities
{
    public class QueryableLoadStrategy<T> : IPageLoader<T>
    {
        private readonly IQueryable<T> _items;

        public QueryableLoadStrategy(IQueryable<T> items)
        {
            _items = items;
        }

        public int GetMaxItemCount() => _items.Count();

        IReadOnlyList<T> IPageLoader<T>.Load(int startIndex, int maxItems) => _items
            .Skip(startIndex)
            .Take(maxItems)
            .ToArray();
    }
}
