/*
 * Sends HTTP requests through the given HttpClient, with any body serialized to JSON text, and can
 * deserialize the response from JSON. Every Get and Post overload funnels into Send. On a
 * non-success status, Send reads the response body if it can and throws an HttpRequestException.
 * The exception message holds the method, URL, status, reason, both bodies and readable dumps of
 * the request and response. On success, Send logs the same details at debug level and returns the
 * body text.
 */
using Lantenix.Common.Logging;

namespace Lantenix.Common.Utilities;

public class WebApiClient
{
  private readonly ILog _log;

  private HttpClient _httpClient;

  private IJsonSerializer _jsonSerializer;

  private ISerializeToHumanReadable _serializeToHumanReadable;

  public WebApiClient(HttpClient httpClient, IJsonSerializer jsonSerializer,
    ISerializeToHumanReadable serializeToHumanReadable, ILog log)
  {
    _httpClient = httpClient;
    _jsonSerializer = jsonSerializer;
    _serializeToHumanReadable = serializeToHumanReadable;
    _log = log.For<WebApiClient>();
  }

  public async Task<string> Get(string url)
  {
    return await Send(HttpMethod.Get, url, null);
  }

  public async Task<string> Post(string url, object? body)
  {
    return await Send(HttpMethod.Post, url, body);
  }

  public async Task<T> Get<T>(string url)
  {
    return await Send<T>(HttpMethod.Get, url, null);
  }

  public async Task<T> Post<T>(string url, object? body)
  {
    return await Send<T>(HttpMethod.Post, url, body);
  }

  public async Task<T> Send<T>(HttpMethod httpMethod, string url, object? data)
  {
    var result = await Send(httpMethod, url, data);
    return _jsonSerializer.Deserialize<T>(result);
  }

  public async Task<string> Send(HttpMethod httpMethod, string url, object? data)
  {
    var request = new HttpRequestMessage(httpMethod, url);

    if (data != null)
    {
      // A null data sends no body. StringContent here names no media type, so its default text
      // content type applies.
      request.Content = new StringContent(_jsonSerializer.Serialize(data));
    }

    var response = await _httpClient.SendAsync(request);
    if (!response.IsSuccessStatusCode)
    {
      // The placeholder stays if reading the error body throws, so the exception below can still
      // be built.
      var responseContent = "«disposed»";
      try
      {
        responseContent = await response.Content.ReadAsStringAsync();
      }
      catch (Exception)
      {
      }

      throw new HttpRequestException(
        $"""
         {httpMethod}({url}) failed.
         Status:{(int)response.StatusCode}({response.StatusCode})";
         Reason:{response.ReasonPhrase}
         Request  Body: {(data == null ? "«null»" : _serializeToHumanReadable.Serialize(data))}
         Response Body: {responseContent}
         Request: {_serializeToHumanReadable.Serialize(request)}
         Response: {_serializeToHumanReadable.Serialize(response)}
         """, null,
        response.StatusCode);
    }

    // The message goes to _log.This as a lambda. The response body shows as not read because it is
    // read only once, below, for the return value.
    _log.This(() => $"""
                     {httpMethod}({url}) succeeded.
                     Status:{(int)response.StatusCode}({response.StatusCode})";
                     Reason:{response.ReasonPhrase}
                     Request  Body: {(data == null ? "«null»" : _serializeToHumanReadable.Serialize(data))}
                     Response Body: «not read»
                     Request: {_serializeToHumanReadable.Serialize(request)}
                     Response: {_serializeToHumanReadable.Serialize(response)}
                     """).Debug();

    return await response.Content.ReadAsStringAsync();
  }
}
