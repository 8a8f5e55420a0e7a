/*
 * Runs an action unless a call on the same instance is already running; overlapping calls return
 * at once without waiting.
 */
using System;
using System.Threading;

namespace Lantenix.Common.Utilities
{
    public class NotWhenBusy
    {
        private int _executing;

        public void Execute(Action toExecute)
        {
            if (_executing > 0)
            {
                return;
            }

            // The atomic exchange ensures that, of two callers passing the first check, only one
            // proceeds.
            if (Interlocked.Exchange(ref _executing, 1) > 0)
            {
                return;
            }

            try
            {
                toExecute();
            }
            finally
            {
                // Reset in finally so a throwing action does not leave the instance busy.
                _executing = 0;
            }
        }
    }
}
