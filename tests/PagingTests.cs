/*
 * Tests cover paged reading, where a fetcher splits a source into fixed-size pages and the list,
 * cursor and enumerator views read items through it by index. CountingLoader acts as a 30-item
 * source and records every start index it is asked for, so tests can see which pages were loaded
 * and how often. The tests check item-to-page mapping, past-the-end handling, enumeration when the
 * count is not a multiple of the page size, single loading of a repeated page by the caching
 * fetcher, and the ten-entry request history that ToString shows.
 */
using Lantenix.Common.NonNullable;
using Lantenix.Common.Utilities;
using Xunit;

namespace Lantenix.Common.Tests;

public class PagingTests
{
    /// <summary>
    /// Reports 30 items and appends each requested start index to Starts, which lets tests assert
    /// exactly which loads happened.
    /// </summary>
    private class CountingLoader : IPageLoader<int>
    {
        public List<int> Starts { get; } = new();

        public int GetMaxItemCount() => 30;

        public IReadOnlyList<int> Load(int startIndex, int maxItems)
        {
            Starts.Add(startIndex);
            // Clamps the count both to what remains before 30 and to zero. For example, start 20
            // with max 10 gives items 20 to 29, while start 30 gives an empty array.
            return Enumerable.Range(startIndex, Math.Max(0, Math.Min(maxItems, 30 - startIndex))).ToArray();
        }
    }

    [Fact]
    public void PagedReading_PagedListCursorEnumeratorAndPageJoinOverALoader()
    {
        // 25 items in pages of 10 give pages 0 to 2, and the last page holds items 20 to 24.
        var fetcher = new PageFetcherUsingPageLoader<int>(new QueryableLoadStrategy<int>(Enumerable.Range(0, 25).AsQueryable()), 10);
        var list = new PagedList<int>(fetcher);
        var cursor = new PageCursor<int>(fetcher);
        var enumerator = new PageCursorEnumerator<int>(cursor.AsNonNullable());
        var enumerated = new List<int>();
        while (enumerator.MoveNext())
        {
            enumerated.Add(enumerator.Current);
        }

        Assert.Equal(25, list.Count);
        Assert.Equal(17, list[17]);
        Assert.Equal(Enumerable.Range(0, 25), list.ToArray());
        Assert.Equal(Enumerable.Range(0, 25), enumerated);
        // Once the enumerator is exhausted, MoveNext keeps returning false.
        Assert.False(enumerator.MoveNext());
        Assert.Equal(24, cursor.GetItem(new PositiveInteger(24)));
        Assert.Equal(3, cursor.TryGetItem(new PositiveInteger(3)).Value);
        // The cursor's ToString traces the page each requested index fell in: indices 0 and 9 are
        // in page 0, and index 10 starts page 1.
        Assert.StartsWith("index 0 -> page 0\nindex 9 -> page 0\nindex 10 -> page 1", cursor.ToString());

        var page = fetcher.GetPage(new PositiveInteger(2));
        Assert.Equal(22, page[22]);
        Assert.Equal("Page<Int32> with items 20 to 24", page.ToString());
    }

    [Fact]
    public void ItemIndexMapsToItsPageAndPastTheEndIsEmpty()
    {
        var loader = new CountingLoader();
        var cursor = new PageCursor<int>(new PageFetcherUsingPageLoader<int>(loader, 10));

        // Index 25 falls in page 2 (25 / 10), so the only load starts at item 20.
        Assert.Equal(25, cursor.GetItem(new PositiveInteger(25)));
        Assert.Equal(20, loader.Starts.Single());
        // Index 30 is past the loader's 30 items, so TryGetItem gives an empty result while
        // GetItem throws.
        Assert.False(cursor.TryGetItem(new PositiveInteger(30)).HasValue);
        Assert.Throws<ArgumentOutOfRangeException>(() => cursor.GetItem(new PositiveInteger(30)));
    }

    [Fact]
    public void PagedListEnumeratesEveryItemOnceWhenTheCountIsNotAMultipleOfThePageSize()
    {
        // 23 items in pages of 5 leave a last page of 3, and each item must still appear exactly
        // once.
        var list = new PagedList<int>(new PageFetcherUsingPageLoader<int>(new EnumerablePageLoader<int>(Enumerable.Range(0, 23)), 5));

        Assert.Equal(Enumerable.Range(0, 23), list);
    }

    [Fact]
    public void LastPageCachingPageFetcherLoadsARepeatedPageOnce()
    {
        var loader = new CountingLoader();
        var fetcher = new LastPageCachingPageFetcher<int>(new PageFetcherUsingPageLoader<int>(loader, 10));

        var first = fetcher.GetPage(new PositiveInteger(1));
        var again = fetcher.GetPage(new PositiveInteger(1));
        fetcher.GetPage(new PositiveInteger(0));

        Assert.Same(first, again);
        // The repeated request for page 1 is answered from the cache, so only starts 10 and then 0
        // reach the loader.
        Assert.Equal(new[] { 10, 0 }, loader.Starts);
        Assert.Equal(10, fetcher.PageSize);
        Assert.Equal(30, fetcher.GetCount());
    }

    [Fact]
    public void PageFetcherToStringKeepsTheLastTenRequests()
    {
        var fetcher = new PageFetcherUsingPageLoader<int>(new CountingLoader(), 1);
        // With a page size of 1, twelve requests push pages 0 and 1 out of the ten-entry history,
        // so the trace begins at page 2.
        for (var page = 0; page < 12; page++)
        {
            fetcher.GetPage(new PositiveInteger(page));
        }

        var lines = fetcher.ToString().Split('\n');
        Assert.Equal(10, lines.Length);
        Assert.Equal("PageIndex: 2 -> PageStart: 2 -> Itemscount: 1", lines[0]);
        Assert.Equal("PageIndex: 11 -> PageStart: 11 -> Itemscount: 1", lines[9]);
    }
}
