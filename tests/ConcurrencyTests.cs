/*
 * Tests AsyncLock, DualCheckLocking, BackgroundWorkerManager and the throttlers by running many
 * tasks at once. Each test records how many tasks are inside a guarded region at once or how many
 * times a step ran. Counters go through Interlocked so the counting does not race. A
 * TaskCompletionSource or a short delay keeps work open, so that waits, joins and pending
 * throttles can be observed before they finish. One shared NullObjectLog is passed wherever a log
 * is required.
 */
using Lantenix.Common.Utilities;
using Xunit;

namespace Lantenix.Common.Tests;

public class ConcurrencyTests
{
    private static readonly ILog Log = new NullObjectLog();

    [Fact]
    public async Task AsyncLock_AdmitsOneHolderAtATimeAcrossAwaits()
    {
        var asyncLock = new AsyncLock(Log);
        int inside = 0, mostInside = 0;

        // Ten tasks each take the lock and hold it across an await. mostInside keeps the peak
        // count inside the region, which must never exceed 1.
        await Task.WhenAll(Enumerable.Range(0, 10).Select(_ => Task.Run(async () =>
        {
            using (await asyncLock.Lock())
            {
                mostInside = Math.Max(mostInside, Interlocked.Increment(ref inside));
                await Task.Delay(5);
                Interlocked.Decrement(ref inside);
            }
        })));

        Assert.Equal(1, mostInside);
    }

    [Fact]
    public async Task DualCheckLocking_GetOrAddRunsOrAddOnceForConcurrentCallersAndExecuteOnceRunsOnce()
    {
        var locking = new DualCheckLocking(Log, new AsyncLock(Log));
        string stored = null;
        int adds = 0, executions = 0;

        // Ten callers race GetOrAdd. The first delegate reads the stored value, and the second
        // builds it with a 20 ms delay that widens the race window. Every caller must get "value"
        // while adds stays 1. ExecuteOnce below is checked the same way, using the executions
        // count as its check.
        var values = await Task.WhenAll(Enumerable.Range(0, 10).Select(_ => Task.Run(() => locking.GetOrAdd(
            () => Task.FromResult(Volatile.Read(ref stored)),
            async () =>
            {
                Interlocked.Increment(ref adds);
                await Task.Delay(20);
                return stored = "value";
            }))));
        await Task.WhenAll(Enumerable.Range(0, 10).Select(_ => Task.Run(() => locking.ExecuteOnce(
            () => Task.FromResult(Volatile.Read(ref executions) == 0),
            async () =>
            {
                await Task.Delay(20);
                Interlocked.Increment(ref executions);
            }))));

        Assert.Equal(1, adds);
        Assert.All(values, value => Assert.Equal("value", value));
        Assert.Equal(1, executions);
    }

    [Fact]
    public async Task BackgroundWorkerManager_JoinWaitsForStartedAddedAndChildWork()
    {
        var child = new BackgroundWorkerManager(Log, new NullObjectThrottler());
        // Passing child to the parent makes the parent's Join also wait for the child's work.
        var manager = new BackgroundWorkerManager(Log, new NullObjectThrottler(), child);
        var done = new List<string>();
        var release = new TaskCompletionSource();

        // Nothing finishes before release is set. The action blocks a thread with Wait, while the
        // other three await the task.
        await manager.StartNew(() => { release.Task.Wait(); lock (done) done.Add("action"); });
        await manager.StartNew(async () => { await release.Task; lock (done) done.Add("func"); });
        await manager.Add(Task.Run(async () => { await release.Task; lock (done) done.Add("added"); }));
        await child.StartNew(async () => { await release.Task; lock (done) done.Add("child"); });

        Assert.True(manager.HasBusyWorkers);
        var join = manager.Join();
        // Join must still be pending while all work is held back by release.
        Assert.False(join.IsCompleted);
        release.SetResult();
        await join;

        // Completion order is not fixed, so the names are sorted before comparing.
        Assert.Equal(new[] { "action", "added", "child", "func" }, done.OrderBy(x => x));
        Assert.False(manager.HasBusyWorkers);
        Assert.False(child.HasBusyWorkers);
        manager.Dispose();
    }

    [Fact]
    public async Task BackgroundWorkerManager_JoinWaitsForWorkStartedWhileItWaits()
    {
        var manager = new BackgroundWorkerManager(Log, new NullObjectThrottler());
        var laterDone = false;

        // The outer worker starts an inner one 50 ms in, while Join is already waiting. laterDone
        // shows that Join also waited for this later work.
        await manager.StartNew(async () =>
        {
            await Task.Delay(50);
            await manager.StartNew(async () => { await Task.Delay(50); laterDone = true; });
        });
        await manager.Join();

        Assert.True(laterDone);
    }

    [Fact]
    public async Task BackgroundWorkerManagerStopsTrackingAFaultedTask()
    {
        var manager = new BackgroundWorkerManager(Log, new NullObjectThrottler());

        // A faulted worker must drop out of HasBusyWorkers, and Join must not rethrow. SpinUntil
        // gives the fault up to five seconds to be seen.
        await manager.StartNew(() => throw new InvalidOperationException());
        SpinWait.SpinUntil(() => !manager.HasBusyWorkers, TimeSpan.FromSeconds(5));

        Assert.False(manager.HasBusyWorkers);
        await manager.Join();
        manager.Dispose();
    }

    [Fact]
    public async Task Throttling_SemaphoreThrottlerCapsHoldersAndTheExtensionsHoldASlotWhileRunning()
    {
        // With two slots, eight Work calls must peak at two tasks inside and give both slots back
        // at the end. Inside a throttled call one slot is taken, so FreeSlots reads 1. The
        // result-returning overloads pass their value through.
        var throttler = new SemaphoreThrottler(new TimeProviderNow(), Log, new SemaphoreThrottlerOptions { MaxConcurrentTasks = 2 });
        int inside = 0, mostInside = 0;
        async Task Work()
        {
            mostInside = Math.Max(mostInside, Interlocked.Increment(ref inside));
            await Task.Delay(10);
            Interlocked.Decrement(ref inside);
        }

        await Task.WhenAll(Enumerable.Range(0, 8).Select(_ => throttler.Throttle(Work)));
        await throttler.Throttle(() => Assert.Equal(1, throttler.FreeSlots));
        Assert.Equal(5, await throttler.Throttle(() => 5));
        Assert.Equal(6, await throttler.Throttle(() => Task.FromResult(6)));

        Assert.Equal(2, mostInside);
        Assert.Equal(2, throttler.FreeSlots);
        IThrottler unlimited = new NullObjectThrottler();
        // NullObjectThrottler never blocks, so a second Throttle completes at once while the first
        // handle is still held.
        using (await unlimited.Throttle())
        {
            Assert.True(unlimited.Throttle().IsCompleted);
        }
    }

    [Fact]
    public async Task SemaphoreThrottlerMakesASecondCallerWaitUntilTheFirstHandleIsDisposed()
    {
        var throttler = new SemaphoreThrottler(new TimeProviderNow(), Log, new SemaphoreThrottlerOptions { MaxConcurrentTasks = 1 });

        var first = await throttler.Throttle();
        // With one slot, the second request stays pending for 50 ms while the first handle is
        // held. Disposing the first lets the second proceed, and disposing the second brings
        // FreeSlots back to 1.
        var second = throttler.Throttle();
        await Task.Delay(50);
        Assert.False(second.IsCompleted);
        Assert.Equal(0, throttler.FreeSlots);

        first.Dispose();
        (await second).Dispose();
        Assert.Equal(1, throttler.FreeSlots);
    }

    [Fact]
    public async Task SemaphoreThrottlerCloseWaitsForTheHolderThenNoLongerThrottles()
    {
        var waits = 0;
        // The callback answers whether to keep waiting and for how long before checking again.
        // Here it allows 99 more waits of 20 ms, so Close can outlast the 100 ms delay below.
        var throttler = new SemaphoreThrottler(new TimeProviderNow(), Log, new SemaphoreThrottlerOptions
        {
            MaxConcurrentTasks = 1,
            WaitForGracefulExit = _ => (Interlocked.Increment(ref waits) < 100, TimeSpan.FromMilliseconds(20))
        });
        var holder = await throttler.Throttle();

        var close = Task.Run(throttler.Close);
        await Task.Delay(100);
        Assert.False(close.IsCompleted);
        holder.Dispose();
        await close;

        // After Close, Throttle is expected to complete at once, even twice with only one slot.
        var afterClose = throttler.Throttle();
        Assert.True(afterClose.IsCompleted);
        afterClose.Result.Dispose();
        (await throttler.Throttle()).Dispose();
    }

    [Fact]
    public void SemaphoreThrottlerDisposeGivesUpWhenWaitForGracefulExitSaysStopAndSkipsLateReleases()
    {
        var throttler = new SemaphoreThrottler(new TimeProviderNow(), Log, new SemaphoreThrottlerOptions
        {
            MaxConcurrentTasks = 1,
            WaitForGracefulExit = _ => (false, TimeSpan.Zero)
        });
        // Returning (false, zero) makes Dispose stop waiting although a holder is still out.
        // Disposing that holder afterwards must not throw.
        var holder = throttler.Throttle().Result;

        throttler.Dispose();

        holder.Dispose();
    }
}
