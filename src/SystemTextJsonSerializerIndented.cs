/*
 * Produces indented JSON for people to read, writing enums as their names. It also reads that text
 * back with the same settings.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lantenix.Common.Utilities;

public class SystemTextJsonSerializerIndented : ISerializeToHumanReadable
{
  private readonly JsonSerializerOptions jsonSerializerOptions;

  public SystemTextJsonSerializerIndented()
  {
    // The copy of JsonSerializerOptions.Default keeps its defaults and adds the enum converter and
    // indentation. Default itself is read-only, so the copy is needed.
    jsonSerializerOptions = new JsonSerializerOptions(JsonSerializerOptions.Default)
    {
      Converters = { new JsonStringEnumConverter() },
      WriteIndented = true
    };
  }


  public T Deserialize<T>(string json)
  {
    var result = JsonSerializer.Deserialize<T>(json, jsonSerializerOptions);

    // A JSON null input throws here instead of returning null.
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
