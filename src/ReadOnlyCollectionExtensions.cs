/*
 * Compares two collections with one equality comparer, or default equality when none is given, and
 * splits them into matched pairs, source-only items and target-only items.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantenix.Common.Utilities
{
    public static class ReadOnlyCollectionExtensions
    {
        public static MatchCollectionsResult<T> Match<T>(this IReadOnlyCollection<T> source,
            IReadOnlyCollection<T> target,
            IEqualityComparer<T> comparer = null)
        {
            var equalityComparer = comparer ?? EqualityComparer<T>.Default;

            // Join pairs every equal combination, so a source of a, a and a target of a give two
            // pairs. Except returns distinct items, so a repeated unmatched item appears once.
            return new MatchCollectionsResult<T>(
                source.Join(target,
                        sourceItem => sourceItem,
                        targetItem => targetItem,
                        (sourceItem, targetItem) => (sourceItem, targetItem),
                        equalityComparer)
                    .ToArray(),
                source.Except(target, equalityComparer).ToArray(),
                target.Except(source, equalityComparer).ToArray());
        }
    }
}
