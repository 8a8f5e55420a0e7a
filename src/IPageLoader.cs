/*
 * Loads at most maxItems items from startIndex and reports a maximum item count.
 */
namespace Lantenix.Common.Utilities;

/// <summary>
/// Loads up to maxItems items starting at startIndex.
/// </summary>
public interface IPageLoader<TTypeToLoad>
{
  int GetMaxItemCount();
  IReadOnlyList<TTypeToLoad> Load(int startIndex, int maxItems);
}
