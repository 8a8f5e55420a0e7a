using Lantenix.Common.NonNullable;
using Lantenix.Common.Utilities;

// A paged list over a sequence: pages of 4 items are loaded as the list is read, and the last page
// is cached so that reading it item by item loads it once.
var fetcher = new PageFetcherUsingPageLoader<string>(
    new EnumerablePageLoader<string>(Enumerable.Range(1, 10).Select(i => $"item {i}")), 4);
var list = new PagedList<string>(new LastPageCachingPageFetcher<string>(fetcher));
Console.WriteLine($"PagedList holds {list.Count} items; list[5] is \"{list[5]}\"");
Console.WriteLine($"All items: {string.Join(", ", list)}");
Console.WriteLine("Pages requested:");
Console.WriteLine(fetcher);

// Entries stamped with the time, written to a file and read back.
var file = new FileInfo(Path.Combine(Path.GetTempPath(), $"example-{Guid.NewGuid()}.log"));
ILog log = new PrefixWithDateTime(new FileLog(file, LogLevel.Information).AsNonNullable<ILog>(),
    new TimeProviderNow().AsNonNullable<ITimeProvider>());
await log.Warning(() => "disk almost full");
await log.Information(() => "backup started");
await log.Debug(() => "skipped: below the minimal level");
Console.WriteLine($"Log file {file.Name}:");
Console.WriteLine(File.ReadAllText(file.FullName).TrimEnd());
file.Delete();

// A cache that builds each value once, on first request.
var squares = new CacheWithInitializer<int, int>(n =>
{
    Console.WriteLine($"  computing the square of {n}");
    return n * n;
});
Console.WriteLine($"Square of 12: {squares[12]}");
Console.WriteLine($"Square of 12 again: {squares[12]}");
