/*
 * Provides an IThrottler that never limits: Throttle hands back one shared completed task holding
 * a do-nothing disposable, and Close does nothing.
 */
using System;
using System.Threading.Tasks;

namespace Lantenix.Common.Utilities
{
    public class NullObjectThrottler : IThrottler
    {
        private Task<IDisposable> _null = Task.FromResult((IDisposable) new NullObjectDisposable());

        /// <summary>
        /// One completed task is shared by every call, so Throttle never waits and disposing its
        /// result does nothing.
        /// </summary>
        public Task<IDisposable> Throttle()
        {
            return _null;
        }

        public void Close()
        {
        }

        private class NullObjectDisposable : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
