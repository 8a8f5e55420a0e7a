/*
 * Holds the outcome of comparing two collections: pairs of items found equal in both, items found
 * only in the source, and items found only in the target.
 */
using System.Collections.Generic;

namespace Lantenix.Common.Utilities
{
    public class MatchCollectionsResult<T>
    {
        public MatchCollectionsResult(
            IReadOnlyCollection<(T source, T target)> matches,
            IReadOnlyCollection<T> sourceOnly,
            IReadOnlyCollection<T> targetOnly
        )
        {
            Matches = matches;
            SourceOnly = sourceOnly;
            TargetOnly = targetOnly;
        }

        /// <summary>
        /// A source item equal to several target items appears in one pair per match.
        /// </summary>
        public IReadOnlyCollection<(T source, T target)> Matches { get; }
        public IReadOnlyCollection<T> SourceOnly { get; }
        public IReadOnlyCollection<T> TargetOnly { get; }
    }
}
