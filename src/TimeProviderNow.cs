/*
 * Supplies the current local time with its offset on each call.
 */
namespace Lantenix.Common.Utilities;

/// <summary>
/// Local system time, including the local offset.
/// </summary>
public class TimeProviderNow : ITimeProvider
{
  public DateTimeOffset Get()
  {
    return DateTimeOffset.Now;
  }
}
