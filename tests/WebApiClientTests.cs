/*
 * Tests the web API client against a local HttpListener. The constructor finds a free loopback
 * port, starts the listener and launches a loop that answers /item with fixed JSON, /echo with the
 * request body and any other path with status 500 naming the method. Tests send typed and text
 * requests through the client, and they check the error message built from a failing response.
 * Dispose closes the listener.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Lantenix.Common.Utilities;
using Xunit;

namespace Lantenix.Common.Tests;

public class WebApiClientTests : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly string _url;

    public record Item(string Name, int Count);

    public WebApiClientTests()
    {
        // Binding to port 0 lets the operating system pick a free port. That port is released and
        // then given to HttpListener.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        _url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _listener.Prefixes.Add(_url);
        _listener.Start();
        // The serving loop runs without being awaited and handles one request at a time.
        _ = Serve();
    }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            var context = await _listener.GetContextAsync();
            // The body is read for every request so /echo can return it unchanged.
            var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            var (status, answer) = context.Request.Url!.AbsolutePath switch
            {
                "/item" => (200, "{\"Name\":\"a\",\"Count\":1}"),
                "/echo" => (200, body),
                _ => (500, $"server broke on {context.Request.HttpMethod}")
            };
            context.Response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(answer);
            await context.Response.OutputStream.WriteAsync(bytes);
            // Closing the response finishes it for the client before the loop waits for the next
            // request.
            context.Response.Close();
        }
    }

    /// <summary>
    /// The failing test shows the sent body indented ("Name": "sent"), so the indented serialiser
    /// supplies the human-readable text in error messages.
    /// </summary>
    private IWebApiClient<WebApiClientTests> CreateClient() => new WebApiClient<WebApiClientTests>(new HttpClient(),
        new SystemTextJsonSerializer(new JsonSerializerOptions()), new SystemTextJsonSerializerIndented(), new NullObjectLog());

    [Fact]
    public async Task Http_GetPostAndSendAsTextOrTyped()
    {
        var client = CreateClient();

        Assert.Equal(new Item("a", 1), await client.Get<Item>($"{_url}item"));
        Assert.Equal("{\"Name\":\"a\",\"Count\":1}", await client.Get($"{_url}item"));
        // /echo returns the posted JSON, so the typed call deserialises the response back into the
        // same record.
        Assert.Equal(new Item("b", 2), await client.Post<Item>($"{_url}echo", new Item("b", 2)));
        Assert.Equal("{\"Name\":\"c\",\"Count\":3}", await client.Post($"{_url}echo", new Item("c", 3)));
        Assert.Equal(new Item("d", 4), await client.Send<Item>(HttpMethod.Put, $"{_url}echo", new Item("d", 4)));
        // With a null body the echo comes back empty.
        Assert.Equal(string.Empty, await client.Send(HttpMethod.Delete, $"{_url}echo", null));
    }

    [Fact]
    public async Task AFailingStatusThrowsWithMethodUrlStatusAndBothBodies()
    {
        var exception = await Assert.ThrowsAsync<HttpRequestException>(() => CreateClient().Post($"{_url}fail", new Item("sent", 5)));

        Assert.Equal(HttpStatusCode.InternalServerError, exception.StatusCode);
        // The message combines the method and URL, the status code and its name, the sent body and
        // the response body.
        Assert.Contains($"POST({_url}fail) failed.", exception.Message);
        Assert.Contains("Status:500(InternalServerError)", exception.Message);
        Assert.Contains("\"Name\": \"sent\"", exception.Message);
        Assert.Contains("Response Body: server broke on POST", exception.Message);
    }

    public void Dispose() => _listener.Close();
}
