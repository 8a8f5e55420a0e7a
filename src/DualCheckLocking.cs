/*
 * Builds double-checked execution on top of an AsyncLock. A cheap check runs unlocked, and only
 * when it fails is the lock taken and the check repeated before the costly work is done.
 */
using System;
using System.Threading.Tasks;
using Lantenix.Common.ExtensionMethods;
using Lantenix.Common.Logging;

namespace Lantenix.Common.Utilities
{
public class DualCheckLocking
{
    private readonly ILog _log;
    private readonly AsyncLock _asyncLock;

    public DualCheckLocking(ILog log, AsyncLock asyncLock)
    {
        _log = log.For(this);
        _asyncLock = asyncLock;
    }

    /// <summary>
    /// get runs once outside the lock as the fast path. On null it runs again under the lock,
    /// so only one concurrent caller reaches orAdd. orAdd must make later get calls return
    /// non-null, or each waiter runs it in turn.
    /// </summary>
    public async Task<T> GetOrAdd<T>(Func<Task<T>> get, Func<Task<T>> orAdd) where T : class
    {
        var result = await get().ReturnOnAnyThread();
        // Fast path without the lock for values already present.
        if (result is not null) return result;
        using (await _asyncLock.Lock().ReturnOnAnyThread())
        {
            // Repeated under the lock because another caller may have added the value while this
            // one waited.
            result = await get().ReturnOnAnyThread();
            if (result is not null)
            {
                _log.This(() => "return during second try").Trace().Ignore();
                return result;
            }

            _log.This(() => "Add called").Trace().Ignore();
            // orAdd runs while the lock is held, so concurrent callers sharing the AsyncLock queue
            // behind it.
            return await orAdd().ReturnOnAnyThread();
        }
    }

    /// <summary>
    /// Same double check. execute must make shouldExecute return false afterwards, or each
    /// waiting caller executes in turn.
    /// </summary>
    public async Task ExecuteOnce(Func<Task<bool>> shouldExecute, Func<Task> execute)
    {
        if (!await shouldExecute().ReturnOnAnyThread())
        {
            _log.This(() => "returned due to shouldExecute=false").Trace().Ignore();
            return;
        }

        using (await _asyncLock.Lock().ReturnOnAnyThread())
        {
            // Rechecked under the lock so that a caller which waited behind a finished execute
            // skips it.
            if (!await shouldExecute().ReturnOnAnyThread())
            {
                _log.This(() => "return during second try").Trace().Ignore();
                return;
            }

            _log.This(() => "Executed").Trace().Ignore();
            await execute().ReturnOnAnyThread();
        }
    }
}
}
