/*
 * A paged source: total count, page size, and one page by non-negative index.
 */
namespace Lantenix.Common.Utilities;

/// <summary>
/// Supplies the total count and pages of PageSize items.
/// </summary>
public interface IPageFetcher<T>
{
  int GetCount();

  Page<T> GetPage(PositiveInteger pageIndex);

  int PageSize { get; }
}
