using System;
using System.Threading.Tasks;

namespace Lantenix.Common.Utilities
{
    public class NullObjectThrottler : IThrottler
    {
        /// <summary>
        /// One completed task is shared by every call, so Throttle never waits and disposing its
        /// result does nothing.
        /// </summary>
        private Task<IDisposable> _null = Task.FromResult((IDisposable)new NullObjectDisposable());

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
