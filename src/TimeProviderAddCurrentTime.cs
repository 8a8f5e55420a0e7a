/*
 * Adds the local current time of day to the decorated provider's value. For example, a value at
 * midnight plus 14:30 now gives 14:30 on that day.
 */
namespace Lantenix.Common.Utilities;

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
