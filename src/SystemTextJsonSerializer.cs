/*
 * Serializes and deserializes JSON with System.Text.Json, using the options given at construction,
 * and also serves as a trace-string serializer.
 */
using System.Text.Json;

namespace Lantenix.Common.Utilities;

public class SystemTextJsonSerializer : IJsonSerializer, ISerializeToTraceString
{
  private JsonSerializerOptions jsonSerializerOptions;

  public SystemTextJsonSerializer(JsonSerializerOptions jsonSerializerOptions)
  {
    this.jsonSerializerOptions = jsonSerializerOptions;
  }

  public T Deserialize<T>(string json)
  {
    var result = JsonSerializer.Deserialize<T>(json, jsonSerializerOptions);

    // JSON null yields null for reference types, and this reports it as an exception, so callers
    // never get null back.
    if (result == null)
    {
      throw new InvalidOperationException("Serialization failed");
    }

    return result;
  }

  public string Serialize<T>(T obj)
  {
    return JsonSerializer.Serialize(obj, jsonSerializerOptions);
  }
}
