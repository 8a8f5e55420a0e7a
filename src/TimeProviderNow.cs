/*
 * Supplies the current local time with its offset on each call.
 */
namespace Lantenix.Common.Utilities;

public class TimeProviderNow : ITimeProvider
{
  public DateTimeOffset Get()
  {
    return DateTimeOffset.Now;
  }
}
