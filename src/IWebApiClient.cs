/*
 * Client contract for GET, POST or any HTTP method, returning either the raw response text or a
 * value deserialized to T.
 */
namespace Lantenix.Common.Utilities;

public interface IWebApiClient
{
  Task<T> Get<T>(string url);

  Task<T> Post<T>(string url, object? body);

  Task<T> Send<T>(HttpMethod httpMethod, string url, object? body);

  Task<string> Get(string url);

  Task<string> Post(string url, object? body);

  Task<string> Send(HttpMethod httpMethod, string url, object? body);
}

/// <summary>
/// IWebApiClient for the class named by TUsedIn, so each user can be handed its own client.
/// </summary>
public interface IWebApiClient<TUsedIn> : IWebApiClient
{
}
