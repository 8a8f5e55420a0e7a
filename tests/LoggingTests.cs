using Lantenix.Common.Utilities;
using Xunit;

namespace Lantenix.Common.Tests;

public class LoggingTests
{
    [Fact]
    public async Task FileLogging_WritesEntriesAtOrAboveTheMinimumAndSkipsTheRestUnbuilt()
    {
        var file = new FileInfo(Path.GetTempFileName());
        try
        {
            ILog log = new FileLog(file, LogLevel.Warning);
            var built = false;

            await log.Error(() => "error");
            await log.Warning(() => "warning");
            await log.Exception(new InvalidOperationException("boom"), () => "exception");
            await log.Debug(() => { built = true; return "debug"; });
            await log.Trace(() => "trace");
            await log.Information(() => "information");

            var lines = File.ReadAllLines(file.FullName);
            Assert.Equal(new[] { "error", "warning" }, lines.Take(2));
            Assert.StartsWith("exception, Exception System.InvalidOperationException: boom", lines[2]);
            Assert.Equal(3, lines.Length);
            Assert.False(built);
        }
        finally
        {
            file.Delete();
        }
    }
}
