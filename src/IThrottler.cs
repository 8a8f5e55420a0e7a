/*
 * Throttle asynchronously returns an IDisposable handle, and Close takes no arguments.
 */
namespace Lantenix.Common.Utilities;

public interface IThrottler
{
  Task<IDisposable> Throttle();

  void Close();
}
