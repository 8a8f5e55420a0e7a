/*
 * Reduces a value to the GetFriendlyName text of its runtime type, or to an empty string for null.
 */
using Lantenix.Common.ExtensionMethods;

namespace Lantenix.Common.Utilities;

public class SerializeToTraceStringFriendlyName : ISerializeToTraceString
{
  /// <summary>
  /// Uses the runtime type, not T. A null value gives an empty string.
  /// </summary>
  public string Serialize<T>(T value)
  {
    return value?.GetType().GetFriendlyName() ?? string.Empty;
  }
}
