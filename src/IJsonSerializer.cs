/*
 * Converts to and from JSON text; WebApiClient uses it for bodies.
 */
namespace Lantenix.Common.Utilities;

public interface IJsonSerializer
{
  string Serialize<T>(T obj);

  T Deserialize<T>(string json);
}
