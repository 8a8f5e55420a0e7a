/*
 * Supplies a DateTimeOffset; the current-clock, custom and time-adding providers implement it.
 */
namespace Lantenix.Common.Utilities;

public interface ITimeProvider
{
  DateTimeOffset Get();
}
