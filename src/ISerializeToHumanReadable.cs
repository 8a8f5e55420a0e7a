/*
 * Turns any value into readable text; WebApiClient puts it in its messages.
 */
namespace Lantenix.Common.Utilities;

/// <summary>
/// Turns any value into text meant for people to read.
/// </summary>
public interface ISerializeToHumanReadable
{
  string Serialize<T>(T value);
}
