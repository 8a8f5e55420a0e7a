/*
 * Tests CacheWithInitializer and InMemorySlidingCache through their public calls. The initializer
 * tests count runs to show that each key is built once, that it is built again after Clear or
 * after a throw, and that it stays consistent under parallel writers and readers. The
 * sliding-cache tests drive time through a TimeProviderCustom closure over a local variable, so
 * moving that variable forward makes entries expire without waiting. Removals are observed through
 * the callbacks passed to Add and GetOrAdd.
 */
using System.Diagnostics;
using Lantenix.Common.Utilities;
using Xunit;

namespace Lantenix.Common.Tests;

public class CachingTests
{
    [Fact]
    public void CacheWithInitializer_CallsTheInitializerOncePerKey()
    {
        var calls = 0;
        // Each value is the key plus a running count, e.g. "1:1" for the first build of key 1, so
        // a repeated value proves the initializer did not run again. After Clear, key 1 yields
        // "1:3" because the counter went on from key 2's build.
        var cache = new CacheWithInitializer<int, string>(key => $"{key}:{++calls}");

        Assert.Equal("1:1", cache.GetItem(1));
        Assert.Equal("1:1", cache[1]);
        Assert.Equal("2:2", cache[2]);
        // A value set through the indexer is returned as given, and GetAll lists it together with
        // the built keys.
        cache[3] = "set";
        Assert.Equal("set", cache[3]);
        Assert.Equal(new[] { 1, 2, 3 }, cache.GetAll().Keys.OrderBy(key => key));

        cache.Clear();
        Assert.Empty(cache.GetAll());
        Assert.Equal("1:3", cache[1]);
    }

    [Fact]
    public void CacheWithInitializerRetriesAKeyWhoseInitializerThrew()
    {
        var fail = true;
        // The lambda captures fail, so flipping it changes the next run. The throw must leave no
        // entry behind, so the second read builds "ok".
        var cache = new CacheWithInitializer<int, string>(key => fail ? throw new InvalidOperationException() : "ok");

        Assert.Throws<InvalidOperationException>(() => cache[1]);
        fail = false;
        Assert.Equal("ok", cache[1]);
    }

    [Fact]
    public async Task CacheWithInitializerKeepsKeysSetAndInitializedFromSeveralThreads()
    {
        var cache = new CacheWithInitializer<int, int>(key => key * 2);

        // Four long-running tasks split keys 0 to 199999 by remainder mod 4. Even threads set keys
        // and odd threads read them through the initializer. Both paths store key * 2, so every
        // entry must hold twice its key whichever path wrote it.
        await Task.WhenAll(Enumerable.Range(0, 4).Select(thread => Task.Factory.StartNew(() =>
        {
            for (var key = thread; key < 200_000; key += 4)
            {
                if (thread % 2 == 0) cache[key] = key * 2;
                else cache.GetItem(key);
            }
        }, TaskCreationOptions.LongRunning)));

        Assert.Equal(200_000, cache.GetAll().Count);
        Assert.All(cache.GetAll(), pair => Assert.Equal(pair.Key * 2, pair.Value));
    }

    [Fact]
    public void InMemorySlidingCache_AddGetGetOrAddAndRemoveWithItsCallback()
    {
        var cache = new InMemorySlidingCache(new TimeProviderNow());
        var removed = new List<InMemorySlidingCache.RemovalArguments>();

        cache.Add("a", "first", arguments => removed.Add((InMemorySlidingCache.RemovalArguments)arguments), TimeSpan.FromMinutes(5));
        Assert.Equal("first", cache.Get("a"));
        Assert.Equal("second", cache.GetOrAdd("b", () => "second", removed.Add, TimeSpan.FromMinutes(5)));
        Assert.Equal("second", cache.GetOrAdd("b", () => "other", removed.Add, TimeSpan.FromMinutes(5)));

        // Only the callback given for "a" records anything. Removing a missing key must not throw
        // and adds nothing to removed.
        cache.Remove("a");
        cache.Remove("missing");

        Assert.Null(cache.Get("a"));
        Assert.Equal("a", removed.Single().Key);
        Assert.Equal("first", removed.Single().Item);
        Assert.Throws<ArgumentException>(() => cache.Add("b", "again", _ => { }, TimeSpan.FromMinutes(5)));
    }

    [Fact]
    public void InMemorySlidingCacheKeepsAnEntryReadBeforeItsTimeoutAndRemovesAnIdleOne()
    {
        var now = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);
        var cache = new InMemorySlidingCache(new TimeProviderCustom(() => now));
        var removed = new BlockingCollectionOfKeys();

        cache.GetOrAdd("read", () => "r", removed.Add, TimeSpan.FromMinutes(5));
        cache.GetOrAdd("idle", () => "i", removed.Add, TimeSpan.FromMinutes(5));
        // After four minutes "read" is read, which restarts its five-minute window. Two more
        // minutes leave "idle" unread for six minutes and "read" for two. The GetOrAdd of "new"
        // then lets the cache sweep.
        now = now.AddMinutes(4);
        Assert.Equal("r", cache.Get("read"));
        now = now.AddMinutes(2);
        cache.GetOrAdd("new", () => "n", removed.Add, TimeSpan.FromMinutes(5));

        Assert.Equal("idle", removed.Take());
        Assert.Equal("r", cache.Get("read"));
        Assert.Null(cache.Get("idle"));
    }

    [Fact]
    public void InMemorySlidingCacheSweepsExpiredEntriesWhileEntriesAreAdded()
    {
        var now = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);
        var cache = new InMemorySlidingCache(new TimeProviderCustom(() => now));
        var removed = 0;
        var added = 20_000;

        for (var key = 0; key < 20_000; key++) cache.Add(key, key, _ => Interlocked.Increment(ref removed), TimeSpan.FromMinutes(1));
        // Moving the clock two minutes puts all 20000 one-minute entries past their timeout. The
        // loop keeps adding until every callback ran or five seconds pass. added++ inside the
        // factory returns the current key and moves on to the next, so each new key holds its own
        // number.
        now = now.AddMinutes(2);
        var adding = Stopwatch.StartNew();
        Task.Factory.StartNew(() =>
        {
            while (Volatile.Read(ref removed) < 20_000 && adding.Elapsed < TimeSpan.FromSeconds(5))
                cache.GetOrAdd(added, () => added++, _ => { }, TimeSpan.FromMinutes(1));
        }, TaskCreationOptions.LongRunning).Wait();

        Assert.Equal(20_000, removed);
        Assert.All(Enumerable.Range(20_000, added - 20_000), key => Assert.Equal(key, cache.Get(key)));
    }

    [Fact]
    public void InMemorySlidingCacheGetOrAddWithANullValueThrowsAndStoresNothing()
    {
        var cache = new InMemorySlidingCache(new TimeProviderNow());

        // A null from the factory must throw and leave the key free, so a later GetOrAdd with a
        // real value succeeds.
        Assert.Throws<InvalidOperationException>(() => cache.GetOrAdd<string>("key", () => null, _ => { }, TimeSpan.FromMinutes(5)));
        Assert.Null(cache.Get("key"));
        Assert.Equal("value", cache.GetOrAdd("key", () => "value", _ => { }, TimeSpan.FromMinutes(5)));
    }

    /// <summary>
    /// Take waits up to ten seconds for a removal callback and returns null on timeout, so an
    /// assertion fails instead of hanging.
    /// </summary>
    private class BlockingCollectionOfKeys
    {
        private readonly System.Collections.Concurrent.BlockingCollection<object> _keys = new();

        public void Add(InMemorySlidingCache.RemovalArguments arguments) => _keys.Add(arguments.Key);

        public object Take() => _keys.TryTake(out var key, TimeSpan.FromSeconds(10)) ? key : null;
    }
}
