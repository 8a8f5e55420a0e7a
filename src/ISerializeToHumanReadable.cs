/*
 * Turns any value into readable text; WebApiClient puts it in its messages.
 */
namespace Lantenix.Common.Utilities;

public interface ISerializeToHumanReadable
{
  string Serialize<T>(T value);
}
