using System;
using System.Threading.Tasks;
using Lantenix.Common.ExtensionMethods;
using Lantenix.Common.Logging;

namespace Lantenix.Common.Utilities
{
    public class DualCheckLocking
    {
        private readonly AsyncLock _asyncLock;
        private readonly ILog _log;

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
            var returnValue = await get().ReturnOnAnyThread();
            if (returnValue != null)
                return returnValue;
            using (await _asyncLock.Lock().ReturnOnAnyThread())
            {
                returnValue = await get().ReturnOnAnyThread();
                if (returnValue != null)
                {
                    _log.This(() => "return during second try").Trace().Ignore();
                    return returnValue;
                }
                _log.This(() => "Add called").Trace().Ignore();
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
