/*
 * Supplies a DateTimeOffset; the current-clock, custom and time-adding providers implement it.
 */
namespace Lantenix.Common.Utilities;

/// <summary>
/// Clock abstraction, so that time can be replaced.
/// </summary>
public interface ITimeProvider
{
  DateTimeOffset Get();
}
