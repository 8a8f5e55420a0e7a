/*
 * Page fetcher decorator that remembers the last fetched page and its index, and serves that page
 * again without calling the wrapped fetcher.
 */
namespace Lantenix.Common.Utilities
{
    public class LastPageCachingPageFetcher<T> : PageFetcherDecorator<T>
    {
        private (PositiveInteger index, Page<T> page)? _cachedPage;

        public LastPageCachingPageFetcher(IPageFetcher<T> toDecorate) : base(toDecorate)
        {
        }

        public override Page<T> GetPage(PositiveInteger pageIndex)
        {
            // Any other index replaces the entry, so alternating between two pages fetches on
            // every call.
            if (_cachedPage?.index == pageIndex)
            {
                return _cachedPage.Value.page;
            }

            _cachedPage = (pageIndex, base.GetPage(pageIndex));
            return _cachedPage.Value.page;
        }
    }
}
