using System;

namespace Lantenix.Common.NonNullable
{
    /// <summary>
    /// Holds a value that is never null; __ gives the value back.
    /// </summary>
    public class _<T>
    {
        public _(T value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            __ = value;
        }

        public T __ { get; }

        public static implicit operator T(_<T> nonNullable) => nonNullable.__;
    }

    public static class NonNullableExtensions
    {
        public static _<T> AsNonNullable<T>(this T value) => new _<T>(value);
    }
}
