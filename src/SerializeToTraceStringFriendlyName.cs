/*
 * Reduces a value to the GetFriendlyName text of its runtime type, or to an empty string for null.
 */
using Lantenix.Common.ExtensionMethods;

namespace Lantenix.Common.Utilities;

public class SerializeToTraceStringFriendlyName : ISerializeToTraceString
{
  public string Serialize<T>(T value)
  {
    return value?.GetType().GetFriendlyName() ?? string.Empty;
  }
}
