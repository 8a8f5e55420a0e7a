/*
 * Ignores the value it is given and always returns an empty string.
 */
namespace Lantenix.Common.Utilities;

public class SerializeToTraceStringNullObject : ISerializeToTraceString
{
  public string Serialize<T>(T value)
  {
    return string.Empty;
  }
}
