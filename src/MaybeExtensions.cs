/*
 * IsOfType gives an empty Maybe when the object is null or not a T, and ToMaybe wraps a reference.
 */
namespace Lantenix.Common.Utilities
{
    public static class MaybeExtensions
    {
        public static Maybe<T> IsOfType<T>(this object value) where T : class => Maybe.Create<T>(value as T);

        public static Maybe<T> ToMaybe<T>(this T value) where T : class => Maybe.Create(value);
    }
}
