/*
 * Throttler settings: the concurrency limit, 50 by default, and the rule deciding whether flushing
 * may keep waiting and how long each attempt waits.
 */
using System;

namespace Lantenix.Common.Utilities
{
    public class SemaphoreThrottlerOptions
    {
        public int MaxConcurrentTasks { get; set; } = 50;
        public Func<DateTimeOffset, (bool CanWait, TimeSpan sleepDelay)> WaitForGracefulExit { get; set; } = startExit => ((DateTimeOffset.Now - startExit).TotalMinutes < 1, TimeSpan.FromMilliseconds(500));
    }
}
