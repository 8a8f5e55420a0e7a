/*
 * Returns the supplied function's result and calls the function again on every Get.
 */
namespace Lantenix.Common.Utilities;

/// <summary>
/// Returns whatever the supplied delegate yields, on every call.
/// </summary>
public class TimeProviderCustom : ITimeProvider
{
  private readonly Func<DateTimeOffset> _custom;

  public TimeProviderCustom(Func<DateTimeOffset> custom)
  {
    _custom = custom;
  }

  public DateTimeOffset Get()
  {
    return _custom();
  }
}
