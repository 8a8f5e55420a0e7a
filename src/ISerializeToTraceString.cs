/*
 * Turns a value into a trace string; the JSON, friendly-name and null serializers implement it.
 */
namespace Lantenix.Common.Utilities;

/// <summary>
/// Turns any value into text for trace output.
/// </summary>
public interface ISerializeToTraceString
{
  string Serialize<T>(T value);
}
