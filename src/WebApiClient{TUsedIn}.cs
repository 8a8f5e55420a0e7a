/*
 * Binds WebApiClient to IWebApiClient<TUsedIn> and IWebApiClient. It adds only the type parameter
 * and passes its constructor arguments to the base.
 */
using Lantenix.Common.Logging;

namespace Lantenix.Common.Utilities;

public class WebApiClient<TUsedIn> : WebApiClient, IWebApiClient<TUsedIn>, IWebApiClient
{
  public WebApiClient(HttpClient httpClient, IJsonSerializer jsonSerializer,
    ISerializeToHumanReadable serializeToHumanReadable, ILog log) : base(httpClient, jsonSerializer,
    serializeToHumanReadable, log)
  {
  }
}
