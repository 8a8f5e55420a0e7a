/*
 * Tests the ILog implementations and decorators by writing through them and reading what reached a
 * temporary file or a Trace listener. LinesWritten gives each call a fresh FileLog at a chosen
 * minimum level and returns the file's lines once the writes finish. Messages are passed as
 * delegates, so several tests put side effects in them to see whether, on which thread and when a
 * message was built. Decorators are stacked in different orders to pin down where each prefix
 * lands.
 */
using System.Diagnostics;
using Lantenix.Common.Logging;
using Lantenix.Common.NonNullable;
using Lantenix.Common.Utilities;
using Xunit;

namespace Lantenix.Common.Tests;

public class LoggingTests
{
    private static async Task<string[]> LinesWritten(LogLevel minimalLogLevel, Func<ILog, Task> write)
    {
        // The lines are read before the finally block deletes the file, so the file is removed
        // even when a write throws.
        var file = new FileInfo(Path.GetTempFileName());
        try
        {
            await write(new FileLog(file, minimalLogLevel));
            return File.ReadAllLines(file.FullName);
        }
        finally
        {
            file.Delete();
        }
    }

    [Fact]
    public async Task FileLogging_WritesEntriesAtOrAboveTheMinimumAndSkipsTheRestUnbuilt()
    {
        // built stays false only if the Debug message, below the Warning minimum, is never
        // evaluated. Error and Exception count as at or above Warning here.
        var built = false;
        var lines = await LinesWritten(LogLevel.Warning, async log =>
        {
            await log.Error(() => "error");
            await log.Warning(() => "warning");
            await log.Exception(new InvalidOperationException("boom"), () => "exception");
            await log.Debug(() => { built = true; return "debug"; });
            await log.Trace(() => "trace");
            await log.Information(() => "information");
        });

        Assert.Equal(new[] { "error", "warning" }, lines.Take(2));
        // An exception entry starts with the message, then ", Exception " and the exception's
        // text.
        Assert.StartsWith("exception, Exception System.InvalidOperationException: boom", lines[2]);
        Assert.Equal(3, lines.Length);
        Assert.False(built);
    }

    [Fact]
    public async Task FileLogKeepsEveryEntryOfConcurrentCalls()
    {
        // Each Error call blocks in its message until the other has also started building, so both
        // entries are built at once. The one-second bound stops a hang, and the file must still
        // hold both lines.
        var bothBuilding = new CountdownEvent(2);
        var lines = await LinesWritten(LogLevel.Debug, log => Task.WhenAll(new[] { "first", "second" }.Select(entry =>
            Task.Run(() => log.Error(() => { bothBuilding.Signal(); bothBuilding.Wait(TimeSpan.FromSeconds(1)); return entry; })))));

        Assert.Equal(new[] { "first", "second" }, lines.OrderBy(line => line));
    }

    [Fact]
    public async Task TraceLogging_TraceLogWritesOnThePoolImmediateTraceLogOnTheCallerNullObjectLogNowhere()
    {
        var writer = new StringWriter();
        var listener = new TextWriterTraceListener(writer);
        // The listener is added to the global Trace listeners and removed in finally. The Guid
        // marker makes these lines easy to tell apart from any other trace output.
        Trace.Listeners.Add(listener);
        try
        {
            var marker = Guid.NewGuid();
            var onPool = false;
            int? builtOnThread = null;
            ILog pooled = new TraceLog(), immediateLog = new ImmediateTraceLog(), none = new NullObjectLog();

            // TraceLog must build the message on a pool thread. ImmediateTraceLog must build it on
            // the caller's thread and return a completed task. NullObjectLog must never run the
            // message, so the throwing delegates are harmless.
            await pooled.Error(() => { onPool = Thread.CurrentThread.IsThreadPoolThread; return $"pooled {marker}"; });
            var immediate = immediateLog.Warning(() => { builtOnThread = Environment.CurrentManagedThreadId; return $"immediate {marker}"; });
            await none.Error(() => throw new InvalidOperationException());
            none.TraceSync(() => throw new InvalidOperationException());

            Assert.True(onPool);
            Assert.True(immediate.IsCompleted);
            Assert.Equal(Environment.CurrentManagedThreadId, builtOnThread);
            // The listener is flushed so its output reaches the StringWriter before reading.
            listener.Flush();
            Assert.Contains($"pooled {marker}", writer.ToString());
            Assert.Contains($"immediate {marker}", writer.ToString());
        }
        finally
        {
            Trace.Listeners.Remove(listener);
        }
    }

    [Fact]
    public async Task LogComposition_FansOutAndPrefixesCallerAndTime()
    {
        // A fixed instant makes the time prefix exact.
        var time = new TimeProviderCustom(() => new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.Zero));
        string[] second = null;
        // The two FileLogs are nested so both are open while LogToMultiple writes to each, and
        // both files must end with the same lines.
        var first = await LinesWritten(LogLevel.Trace, async firstLog =>
            second = await LinesWritten(LogLevel.Trace, async secondLog =>
            {
                ILog both = new LogToMultiple(new[] { firstLog.AsNonNullable(), secondLog.AsNonNullable() }.AsNonNullable<IReadOnlyCollection<_<ILog>>>());
                // PrefixWithDateTime is outermost, so the time goes in front of the message first.
                // PrefixWithCaller then puts the caller in front of that, giving "[class.method]
                // time - message". TraceSync follows the same chain.
                ILog log = new PrefixWithDateTime(new PrefixWithCaller(both.AsNonNullable()).AsNonNullable<ILog>(), time.AsNonNullable<ITimeProvider>());
                await log.Warning(() => "message");
                log.TraceSync(() => "synced");
            }));

        var expected = new[]
        {
            "[LoggingTests.LogComposition_FansOutAndPrefixesCallerAndTime] 2026-01-02 03:04:05.00000 - message",
            "[LoggingTests.LogComposition_FansOutAndPrefixesCallerAndTime] 2026-01-02 03:04:05.00000 - synced"
        };
        Assert.Equal(expected, first);
        Assert.Equal(expected, second);
    }

    [Fact]
    public async Task ClassLogging_ForPrefixesTheClassAndThisPassesTheCaller()
    {
        var lines = await LinesWritten(LogLevel.Trace, async fileLog =>
        {
            // For wraps this PrefixWithCaller log, so the class prefix is added first and the
            // caller prefix lands outermost on every line.
            ILog log = new PrefixWithCaller(fileLog.AsNonNullable());
            var classLog = log.For(this);
            await classLog.This(() => "traced").Trace();
            await classLog.This(() => "debugged").Debug();
            await classLog.This(() => "warned").Warning();
            classLog.ThisSync(() => "synced").Trace();
            await log.For<PagedList<int>>().This(() => "generic").Warning();
        });

        const string caller = "[LoggingTests.ClassLogging_ForPrefixesTheClassAndThisPassesTheCaller]";
        Assert.Equal(new[]
        {
            $"{caller} [LoggingTests] traced",
            $"{caller} [LoggingTests] debugged",
            $"{caller} [LoggingTests] warned",
            $"{caller} [LoggingTests] synced",
            $"{caller} [PagedList<Int32>] generic"
        }, lines);
    }
}
