using System.Collections.Generic;

namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Loads up to maxItems items starting at startIndex.
    /// </summary>
    public interface IPageLoader<TTypeToLoad>
    {
        int GetMaxItemCount();

        IReadOnlyList<TTypeToLoad> Load(int startIndex, int maxItems);
    }
}
