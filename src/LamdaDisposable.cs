/*
 * Turns two delegates into an IDisposable: explicit Dispose runs the managed action and then the
 * unmanaged one, while the finalizer runs only the unmanaged one.
 */
using System;
using System.Threading;

namespace Lantenix.Common.Utilities
{
    public class LamdaDisposable : IDisposable
    {
        private readonly Action _disposeManaged;
        private readonly Action _disposeUnmanaged;
        private int _isDisposed;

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
            // Interlocked.Exchange lets only the first caller through, so each action runs at most
            // once even with concurrent Dispose calls.
            if (Interlocked.Exchange(ref _isDisposed, 1) != 0) return;
            // Only explicit Dispose runs managed cleanup. The finalizer runs just the unmanaged
            // action.
            if (disposing)
            {
                _disposeManaged();
            }

            _disposeUnmanaged();
        }
    }
}
