using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using ElriVel.Models.Results;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Xunit;

namespace WishlistBackend.Tests;

// Starts the BravaDor stand-in on a free loopback port and runs the back end (its own Program and Startup)
// pointed at it; settings and logs go to a fresh folder.
public sealed class BackendFixture : IDisposable
{
    private readonly Process bravaDor;

    public WebApplicationFactory<ElriVel.Program> Factory { get; }
    public HttpClient Client { get; }

    public BackendFixture()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("wishlist-tests").FullName);
        var bravaDorUri = $"http://127.0.0.1:{FreePort()}";
        bravaDor = Process.Start(new ProcessStartInfo("dotnet", ["BravaDor.dll", "--urls", bravaDorUri])
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardOutput = true,
        })!;
        // With standard output redirected, the pipe has to be drained or the child can stall once
        // its buffer fills; asynchronous reading keeps it flowing without anyone consuming the
        // lines.
        bravaDor.BeginOutputReadLine();
        WaitFor(bravaDorUri);

        Factory = WithBravaDor(new WebApplicationFactory<ElriVel.Program>(), bravaDorUri);
        Client = Factory.CreateClient();
    }

    /// <summary>
    /// Layers a Production environment and an in-memory BravaDorApiURI over the given factory's
    /// configuration and returns a new factory, which the caller must dispose; StartTests uses it
    /// with an empty string and with a port where nothing listens.
    /// </summary>
    public static WebApplicationFactory<ElriVel.Program> WithBravaDor(WebApplicationFactory<ElriVel.Program> factory, string uri) =>
        factory.WithWebHostBuilder(builder => builder.UseEnvironment("Production").ConfigureAppConfiguration((_, config) =>
            config.AddInMemoryCollection(new Dictionary<string, string> { ["BravaDorApiURI"] = uri })));

    /// <summary>
    /// Binding to port 0 makes the operating system pick an unused loopback port; the listener is
    /// stopped at once so the caller can bind that number.
    /// </summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static void WaitFor(string uri)
    {
        using var client = new HttpClient();
        // Polls every 200 ms for up to 60 s; GetRegionCodes serves as the readiness probe because
        // it needs no arguments.
        for (var deadline = DateTime.Now.AddSeconds(60); DateTime.Now < deadline; Thread.Sleep(200))
        {
            try
            {
                client.GetAsync($"{uri}/api/Cities/GetRegionCodes").Result.EnsureSuccessStatusCode();
                return;
            }
            catch (AggregateException) { }
        }
        throw new TimeoutException("The BravaDor stand-in did not start.");
    }

    public void Dispose()
    {
        Client.Dispose();
        Factory.Dispose();
        bravaDor.Kill();
        bravaDor.WaitForExit();
    }
}

/// <summary>
/// xUnit builds one BackendFixture for all classes tagged [Collection("Backend")], passes it to
/// their constructors and runs those classes one after another. State changed by one test, such as
/// reserved quantities or settings, is therefore seen by the others.
/// </summary>
[CollectionDefinition("Backend")]
public class BackendCollection : ICollectionFixture<BackendFixture> { }

public static class HttpClientExtensions
{
    /// <summary>
    /// The status is not checked, so tests can assert on 400 and 500 bodies, but the body must be
    /// JSON for the deserializer.
    /// </summary>
    public static async Task<(HttpStatusCode Status, RestAPIResult Result)> GetResult(this HttpClient client, string path)
    {
        var response = await client.GetAsync(path);
        return (response.StatusCode, JsonConvert.DeserializeObject<RestAPIResult>(await response.Content.ReadAsStringAsync())!);
    }
}
