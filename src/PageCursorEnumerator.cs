using System;
using System.Collections;
using System.Collections.Generic;
using Lantenix.Common.NonNullable;

namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Walks a page cursor by index, asking for the count again on each step, so items added while
    /// iterating are picked up.
    /// </summary>
    public class PageCursorEnumerator<T> : IEnumerator<T>
    {
        private _<PageCursor<T>> _pageCursor;
        private int _position = 0;

        public PageCursorEnumerator(_<PageCursor<T>> pageCursor)
        {
            _pageCursor = pageCursor;
        }

        // IEnumerator

        public T Current { get; private set; }

        object IEnumerator.Current  => Current;

        public bool MoveNext()
        {
            // Calls GetCount() on every MoveNext.
            var count = _pageCursor.__.GetCount();

            if (_position < count)
            {
                Current = _pageCursor.__.GetItem(new PositiveInteger(_position).AsNonNullable<PositiveInteger>());
                _position++;
                return true;
            }

            // Parking at the end keeps later calls returning false until the count grows, and then
            // the first added item comes next.
            _position = count;
            return false;
        }

        /// <summary>
        /// Current keeps the last item after Reset until the next MoveNext.
        /// </summary>
        public void Reset() { _position = 0; }


        // IDisposable

        void IDisposable.Dispose() { }
    }
}
