/*
 * Throttle asynchronously returns an IDisposable handle, and Close takes no arguments.
 */
namespace Lantenix.Common.Utilities;

/// <summary>
/// Callers await Throttle and dispose the returned handle when finished.
/// </summary>
public interface IThrottler
{
  Task<IDisposable> Throttle();

  void Close();
}
