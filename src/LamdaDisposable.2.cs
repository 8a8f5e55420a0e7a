using System;
using System.Threading;

namespace Lantenix.Common.Utilities
{
    public class LamdaDisposable : IDisposable
    {
        private readonly Action _disposeManaged;
        private readonly Action _disposeUnmanaged;
        private int _isDisposed = 0;

        public LamdaDisposable(Action disposeManaged = null, Action disposeUnmanaged = null)
        {
            _disposeManaged = disposeManaged ?? (() => { });
            _disposeUnmanaged = disposeUnmanaged ?? (() => { });
        }

        ~LamdaDisposable()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The first call wins, so neither action runs twice even when Dispose and the
            // finalizer race.
            if (Interlocked.Exchange(ref _isDisposed, 1) != 0) return;
            // Only explicit Dispose runs managed cleanup. The finalizer runs just the unmanaged
            // action.
            if (disposing)
                _disposeManaged();
            _disposeUnmanaged();
        }
    }
}
