/*
 * Equality comparer built from delegates: Equals calls the supplied comparison, and GetHashCode
 * sums the hash codes of the parts chosen by the hash selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantenix.Common.Utilities
{
    public class EqualityComparerLamda<T> : IEqualityComparer<T>
    {
        public EqualityComparerLamda(Func<T, T, bool> comparison,
            Func<T, object> hashcodeObject)
            : this(comparison,
                x => new[] {hashcodeObject(x)})
        {
        }

        public EqualityComparerLamda(Func<T, T, bool> comparison,
            Func<T, object[]> hashcodeObjects)
        {
            Comparison = comparison;
            HashcodeObjects = hashcodeObjects;
        }

        public Func<T, T, bool> Comparison { get; }
        public Func<T, object[]> HashcodeObjects { get; }

        public bool Equals(T x, T y) => Comparison(x, y);

        /// <summary>
        /// Null parts count as 0, and the sum wraps on overflow. Addition ignores order, so parts
        /// with hashes 3 and 5 give 8 either way. Items the comparison calls equal must yield equal
        /// parts, or hash-based lookups will miss them.
        /// </summary>
        public int GetHashCode(T obj) =>
            HashcodeObjects(obj)
                .Select(o => o?.GetHashCode() ?? 0)
                .Aggregate(0, (sum, hash) => unchecked(sum + hash));
    }
}
