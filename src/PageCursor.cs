/*
 * Maps an absolute item index to the page that holds it, asks the fetcher for that page, and reads
 * the item from it by the same absolute index. The page size is read once at construction.
 */
using System;
using System.Linq;
using Lantenix.Common.ExtensionMethods;

namespace Lantenix.Common.Utilities
{
    public sealed class PageCursor<T>
    {
        private readonly IPageFetcher<T> _pageFetcher;
        private readonly int _pageSize;

        public PageCursor(IPageFetcher<T> pageFetcher)
        {
            _pageFetcher = pageFetcher;
            _pageSize = pageFetcher.PageSize;
        }

        public int GetCount() => _pageFetcher.GetCount();

        public T GetItem(PositiveInteger index)
        {
            var pageIndex = GetPageIndex(index);
            return _pageFetcher.GetPage(pageIndex)[index.Value];
        }

        public Maybe<T> TryGetItem(PositiveInteger index)
        {
            var pageIndex = GetPageIndex(index);
            var page = _pageFetcher.GetPage(pageIndex);

            // The last page may be short: with page size 10 and 25 items, index 27 fetches page 2
            // (offset 20, 5 items). Since 27 exceeds 24, the result is empty.
            return index.Value <= page.Offset + page.Count - 1 ? new Maybe<T>(page[index.Value]) : default;
        }

        public override string ToString()
        {
            // Lists the first and last index of each full page with its page number; page numbers
            // are computed without fetching.
            return Enumerable.Range(0, GetCount())
                .Where(i => i % _pageSize == 0 || (i + 1) % _pageSize == 0)
                .Select(i => (i, GetPageIndex(new PositiveInteger(i))))
                .Select(arg => $"index {arg.Item1} -> page {arg.Item2}")
                .Join("\n");
        }

        private PositiveInteger GetPageIndex(PositiveInteger itemIndex)
        {
            // Index divided by page size, rounded down: index 25 with size 10 gives page 2.
            return new PositiveInteger((int)Math.Floor((double)itemIndex.Value / _pageSize));
        }
    }
}
