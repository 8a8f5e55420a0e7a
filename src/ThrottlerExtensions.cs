/*
 * Runs a synchronous or asynchronous delegate, with or without a result, while holding a throttler
 * slot. Disposing the handle releases the slot once the delegate finishes or throws.
 */
using System;
using System.Threading.Tasks;

namespace Lantenix.Common.Utilities
{
    public static class ThrottlerExtensions
    {
        public static async Task Throttle(this IThrottler throttler, Action toThrottle)
        {
            using (await throttler.Throttle())
            {
                toThrottle();
            }
        }

        /// <summary>
        /// For async delegates, the slot is held until the returned task completes, not merely
        /// until it starts.
        /// </summary>
        public static async Task Throttle(this IThrottler throttler, Func<Task> toThrottle)
        {
            using (await throttler.Throttle())
            {
                await toThrottle();
            }
        }

        public static async Task<TResult> Throttle<TResult>(this IThrottler throttler, Func<TResult> toThrottle)
        {
            using (await throttler.Throttle())
            {
                return toThrottle();
            }
        }

        public static async Task<TResult> Throttle<TResult>(this IThrottler throttler, Func<Task<TResult>> toThrottle)
        {
            using (await throttler.Throttle())
            {
                return await toThrottle();
            }
        }
    }
}
