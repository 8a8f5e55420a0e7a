/*
 * Factory helpers that turn a possibly null reference or nullable value into a Maybe, which is
 * empty when the input is null.
 */
namespace Lantenix.Common.Utilities
{
    public struct Maybe
    {
        public static Maybe<T> Create<T>(T value) where T : class =>
            value != null ? new Maybe<T>(value) : default;

        public static Maybe<T> CreateValue<T>(T? value) where T : struct =>
            value != null ? new Maybe<T>(value.Value) : default;
    }
}
