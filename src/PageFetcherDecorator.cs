/*
 * Base for page fetcher wrappers: each member forwards to the wrapped fetcher, so subclasses
 * override only what they change.
 */
namespace Lantenix.Common.Utilities
{
    public abstract class PageFetcherDecorator<T> : IPageFetcher<T>
    {
        private readonly IPageFetcher<T> _toDecorate;

        protected PageFetcherDecorator(IPageFetcher<T> toDecorate)
        {
            _toDecorate = toDecorate;
        }

        public virtual int PageSize => _toDecorate.PageSize;

        public virtual int GetCount()
        {
            return _toDecorate.GetCount();
        }

        public virtual Page<T> GetPage(PositiveInteger pageIndex)
        {
            return _toDecorate.GetPage(pageIndex);
        }
    }
}
