using Lantenix.Common.Utilities;
using Xunit;

namespace Lantenix.Common.Tests;

public class PagingTests
{
    [Fact]
    public void PagedReading_PagedListAndCursorReadThroughPageFetcher()
    {
        var fetcher = new PageFetcherUsingPageLoader<int>(new EnumerablePageLoader<int>(Enumerable.Range(0, 25)), 10);
        var list = new PagedList<int>(fetcher);

        Assert.Equal(25, list.Count);
        Assert.Equal(17, list[17]);
        Assert.Equal(Enumerable.Range(0, 25), list.ToArray());
    }
}
