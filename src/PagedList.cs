/*
 * Read-only list view over a page fetcher: Count comes from the fetcher, and indexing and
 * enumeration go through a page cursor that fetches the page holding each item.
 */
using System.Collections;
using System.Collections.Generic;

namespace Lantenix.Common.Utilities
{
    public class PagedList<T> : IReadOnlyList<T>
    {
        private readonly PageCursor<T> _pageCursor;

        public PagedList(IPageFetcher<T> fetcher)
        {
            _pageCursor = new PageCursor<T>(fetcher);
        }

        public int Count => _pageCursor.GetCount();

        public T this[int index]
        {
            get => _pageCursor.GetItem(new PositiveInteger(index));
        }

        public IEnumerator<T> GetEnumerator()
        {
            var position = 0;

            // Stops at the first index the cursor finds beyond its page, without consulting Count.
            // Each item triggers its own page fetch unless a decorator caches pages.
            for (var item = _pageCursor.TryGetItem(new PositiveInteger(position)); item.HasValue; item = _pageCursor.TryGetItem(new PositiveInteger(++position)))
            {
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
