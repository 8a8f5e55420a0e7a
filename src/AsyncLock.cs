/*
 * Gives mutual exclusion across awaits. Lock waits on a one-slot SemaphoreSlim and returns a token
 * whose Dispose releases it, and each acquisition is numbered for trace output.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lantenix.Common.ExtensionMethods;
using Lantenix.Common.Logging;

namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Non-reentrant async mutex. Calling Lock again from the same flow while holding a token waits
    /// forever, since SemaphoreSlim has no owner.
    /// </summary>
    public class AsyncLock
    {
        private static int _instances;
        private readonly int _instance = Interlocked.Increment(ref _instances) - 1;
        private int _lockCount;
        /// <summary>
        /// With one slot there is one holder at a time and no reentrancy: a holder calling Lock
        /// again waits on its own token.
        /// </summary>
        private readonly SemaphoreSlim _lockObject = new SemaphoreSlim(1);
        private readonly ILog _log;

        public AsyncLock(ILog log)
        {
            _log = log.For(this);
        }

        public async Task<LockToken> Lock()
        {
            // Sequence number that only correlates the log lines of one acquisition.
            // Numbers this call as instance.count in the trace lines, so the before, inside and
            // released entries can be matched.
            var lockCount = Interlocked.Increment(ref _lockCount) - 1;
            _log.This(() => $"[{_instance}.{lockCount}] | Before lock").Trace().Ignore();
            await _lockObject.WaitAsync().ReturnOnAnyThread();
            _log.This(() => $"[{_instance}.{lockCount}] > Inside lock").Trace().Ignore();
            return new LockToken(_lockObject, _log, _instance, lockCount);
        }

        public class LockToken : IDisposable
        {
            private readonly SemaphoreSlim _lock;
            private readonly ILog _log;
            private readonly int _instance;
            private readonly int _lockCount;

            internal LockToken(SemaphoreSlim lockObject, ILog log, int instance, int lockCount)
            {
                _lock = lockObject;
                _log = log.For(this);
                _instance = instance;
                _lockCount = lockCount;
            }

            public void Dispose()
            {
                _log.This(() => $"[{_instance}.{_lockCount}] < lock released").Trace().Ignore();
                // Each dispose releases one count, and the semaphore has no maximum. Disposing
                // twice would let two holders in, so dispose each token once.
                // Every Dispose releases once, so a token must be disposed exactly once.
                _lock.Release();
            }
        }
    }
}
