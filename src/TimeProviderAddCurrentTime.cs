/*
 * Adds the local current time of day to the decorated provider's value. For example, a value at
 * midnight plus 14:30 now gives 14:30 on that day.
 */
namespace Lantenix.Common.Utilities;

/// <summary>
/// Adds the current local time of day to the decorated clock. For example, a midnight date read
/// at 14:30 becomes 14:30 on that day.
/// </summary>
public class TimeProviderAddCurrentTime : ITimeProvider
{
  private readonly ITimeProvider _toDecorate;

  public TimeProviderAddCurrentTime(ITimeProvider toDecorate)
  {
    _toDecorate = toDecorate;
  }

  public DateTimeOffset Get()
  {
    return _toDecorate.Get() + DateTimeOffset.Now.TimeOfDay;
  }
}
