/*
 * Limits how many callers hold a slot at once, using a semaphore sized from the options. Throttle
 * waits for a free slot and returns a disposable that releases it. Graceful disposal marks the
 * throttler as flushing, so new Throttle calls get a no-op disposable without waiting, then
 * retries taking a slot until one frees or the options stop waiting. Sudden disposal marks the
 * throttler closed, so later releases are skipped, and disposes the semaphore.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lantenix.Common.ExtensionMethods;
using Lantenix.Common.Logging;

namespace Lantenix.Common.Utilities
{
    public sealed class SemaphoreThrottler : IThrottler, IDisposable
    {
        private readonly ITimeProvider _timeProvider;
        private readonly SemaphoreSlim _semaphoreSlim;
        private bool _isFlushing;
        private bool _isClosed;
        private readonly SemaphoreThrottlerOptions _options;
        private LamdaDisposable _disposable;
        private readonly ILog _log;

        /// <summary>
        /// The semaphore's current count, meaning slots not held.
        /// </summary>
        public int FreeSlots => _semaphoreSlim.CurrentCount;

        public SemaphoreThrottler(ITimeProvider timeProvider,
            ILog log,
            SemaphoreThrottlerOptions options = null)
        {
            _timeProvider = timeProvider;
            _options = options ?? new SemaphoreThrottlerOptions();
            _semaphoreSlim = new SemaphoreSlim(_options.MaxConcurrentTasks);
            _disposable = new LamdaDisposable(GracefulDispose, SuddenDispose);
            _log = log.For(this);
        }

        public async Task<IDisposable> Throttle()
        {
            if (_isFlushing)
            {
                _log.This(() => $"Due to flushing the throttler will be ignored")
                    .Warning()
                    .Ignore();

                // No slot is taken, so the returned disposable releases nothing.
                return new LamdaDisposable(() => { });
            }

            // These counts are read only for logging and may already be stale when written.
            var countBeforeEnter = _semaphoreSlim.CurrentCount;
            _log.This(() => $"Entering throttle. Currently {countBeforeEnter} open slots")
                .Debug()
                .Ignore();
            await _semaphoreSlim.WaitAsync();
            var countAfterEnter = _semaphoreSlim.CurrentCount;
            _log.This(() => $"Entered throttle. Currently {countAfterEnter} open slots")
                .Debug()
                .Ignore();
            // Disposing this handle gives the slot back through Release.
            return new LamdaDisposable(Release);
        }

        private void Release()
        {
            // Once closed, the semaphore has been disposed, so the release is skipped and only
            // logged.
            if (_isClosed)
            {
                _log.This(() => $"Throttle is closed, skipped release")
                    .Warning();
                return;
            }

            _semaphoreSlim.Release();
            var countAfterRelease = _semaphoreSlim.CurrentCount;
            _log.This(() => $"Released throttle. Currently {countAfterRelease} open slots")
                .Debug();
        }

        public void Dispose()
        {
            _disposable.Dispose();
        }

        /// <summary>
        /// Same as Dispose.
        /// </summary>
        public void Close()
        {
            _disposable.Dispose();
        }

        private void GracefulDispose()
        {
            _isFlushing = true;
            _log.This(() => $"Flushing throttler")
                .Debug();
            var start = _timeProvider.Get();
            var (wait, sleepDelay) = (true, TimeSpan.Zero);
            var entered = false;

            // The first attempt waits zero time, and after that the options decide from the start
            // time whether to retry and how long each wait lasts. With the defaults, waits last
            // 500 ms until a minute has passed by the system clock. Taking a single slot ends the
            // loop.
            for (; entered == false && wait; (wait, sleepDelay) = !entered ? _options.WaitForGracefulExit(start) : (false, TimeSpan.Zero))
            {
                _log.This(() => $"Disposing throttler while still tasks in queue, waiting for graceful exit")
                    .Debug();
                entered = _semaphoreSlim.Wait(sleepDelay);

                if (entered)
                {
                    _log.This(() => $"Graceful exit succesfully completed after {_timeProvider.Get() - start} throttler while still tasks in queue, waiting for graceful exit")
                        .Debug();
                    // Gives back the slot just taken, so the count is unchanged.
                    _semaphoreSlim.Release();
                }
            }

            if (!entered)
            {
                _log.This(() => $"Disposing throttler while still tasks in queue. Waited {_timeProvider.Get() - start} for graceful exit, but there are still tasks in the queue.")
                    .Warning();
            }
        }

        private void SuddenDispose()
        {
            // Set before disposing the semaphore so any later release is skipped.
            _isClosed = true;
            _log.This(() => $"Closing throttler")
                .Debug();
            _semaphoreSlim.Dispose();
        }
    }
}
