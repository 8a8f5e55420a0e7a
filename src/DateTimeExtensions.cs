/*
 * Turns a DateTimeOffset into a time-ordered Guid with one shared SequentialGuidProvider.
 */
namespace Lantenix.Common.Utilities;

public static class DateTimeExtensions
{
  /// <summary>
  /// One shared provider serves all calls because it keeps no per-call state.
  /// </summary>
  private static readonly SequentialGuidProvider _provider = new();

  public static Guid ToGuid(this DateTimeOffset date)
  {
    return _provider.GetGuidValue(date);
  }
}
