/*
 * Turns page indexes into item ranges for a page loader: page n starts at n times the page size
 * and loads up to one page of items, wrapped as a Page with that start offset. Each fetch is also
 * added to a history of the last ten requests, which ToString prints.
 */
using System.Collections.Generic;
using System.Linq;
using Lantenix.Common.ExtensionMethods;


namespace Lantenix.Common.Utilities
{
    public class PageFetcherUsingPageLoader<T> : IPageFetcher<T>
    {
        private readonly IPageLoader<T> _pageLoader;
        /// <summary>
        /// Reassigned on every fetch, because Append returns a new list.
        /// </summary>
        private MostRecentList<(int pageIndex, int pageStart, IReadOnlyList<T> items)> _mostRecentPageRequest = new MostRecentList<(int, int, IReadOnlyList<T>)>(10);

        public PageFetcherUsingPageLoader(IPageLoader<T> pageLoader, int pageSize)
        {
            _pageLoader = pageLoader;
            PageSize = pageSize;
        }

        public override string ToString()
        {
            return _mostRecentPageRequest
                .Select(history => $"PageIndex: {history.pageIndex} -> PageStart: {history.pageStart} -> Itemscount: {history.items.Count()}")
                .Join("\n");
        }

        public int PageSize { get; }

        public int GetCount()
        {
            return _pageLoader.GetMaxItemCount();
        }

        public Page<T> GetPage(PositiveInteger pageIndex)
        {
            var firstIndex = GetFirstIndexOfPage(pageIndex);
            // Every call loads afresh; the history is only displayed and is never used to reuse
            // items.
            var items = _pageLoader.Load(firstIndex, PageSize);
            
            _mostRecentPageRequest = _mostRecentPageRequest
                .Append((pageIndex.Value, firstIndex, items));
            
            return new Page<T>(items, firstIndex);
        }

        /// <summary>
        /// For example, page size 10 and page index 3 give first index 30.
        /// </summary>
        private int GetFirstIndexOfPage(PositiveInteger pageIndex) => PageSize * pageIndex.Value;
    }
}
