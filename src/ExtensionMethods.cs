using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Lantenix.Common.ExtensionMethods
{
    public static class TaskExtensionMethods
    {
        /// <summary>
        /// Awaiting the result does not resume on the captured context.
        /// </summary>
        public static ConfiguredTaskAwaitable ReturnOnAnyThread(this Task task) => task.ConfigureAwait(false);

        public static ConfiguredTaskAwaitable<T> ReturnOnAnyThread<T>(this Task<T> task) => task.ConfigureAwait(false);

        /// <summary>
        /// Fire and forget: the task runs on, and a fault it ends in is observed rather than thrown.
        /// </summary>
        public static void Ignore(this Task task) =>
            task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
    }

    public static class ObjectExtensionMethods
    {
        public static TResult Pipe<T, TResult>(this T value, Func<T, TResult> func) => func(value);
    }

    public static class EnumerableExtensionMethods
    {
        public static string Join(this IEnumerable<string> values, string separator) => string.Join(separator, values);

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }

    public static class DictionaryExtensionMethods
    {
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value) =>
            dictionary[key] = value;

        public static TValue ValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) =>
            dictionary.TryGetValue(key, out var value) ? value : default;

        /// <summary>
        /// valueFactory runs only when the key is missing; if it throws, nothing is added.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
        {
            if (dictionary.TryGetValue(key, out var value))
            {
                return value;
            }

            value = valueFactory(key);
            dictionary.Add(key, value);
            return value;
        }
    }

    public static class TypeExtensionMethods
    {
        /// <summary>
        /// The name without the generic arity mark, with the generic arguments in angle brackets,
        /// e.g. Page&lt;Int32&gt; instead of Page`1.
        /// </summary>
        public static string GetFriendlyName(this Type type)
        {
            if (!type.IsGenericType)
            {
                return type.Name;
            }

            var name = type.Name.Split('`')[0];
            return $"{name}<{type.GetGenericArguments().Select(GetFriendlyName).Join(", ")}>";
        }
    }
}
