/*
 * Ignores the value it is given and always returns an empty string.
 */
namespace Lantenix.Common.Utilities;

public class SerializeToTraceStringNullObject : ISerializeToTraceString
{
  /// <summary>
  /// Always returns an empty string, whatever the value.
  /// </summary>
  public string Serialize<T>(T value)
  {
    return string.Empty;
  }
}
