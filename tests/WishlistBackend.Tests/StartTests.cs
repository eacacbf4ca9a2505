/*
 * Covers what the back end does around its endpoints: creating the settings file, writing request
 * logs, serving the client build on non-API paths, and answering 500 when BravaDor is unset or
 * unreachable. All tests share the collection's running host, and the last two build short-lived
 * derived factories that are disposed when the test ends.
 */
using System.Net;
using ElriVel;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WishlistBackend.Tests;

[Collection("Backend")]
public class StartTests(BackendFixture backend)
{
    [Fact]
    public async Task SettingsFileIsCreatedAtFirstStartAndItsLanguageServed()
    {
        var (status, result) = await backend.Client.GetResult("api/settings");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal("EN", (string)JObject.Parse(result.Data)["Language"]!);
        // The file is read from disk after the request, proving it exists and carries the same
        // language as the answer.
        Assert.Equal("EN", (string)JObject.Parse(File.ReadAllText(SettingsApplication.SettingsFile))["Language"]!);
    }

    [Fact]
    public async Task ARequestLeavesItsLineInTodaysLogFile()
    {
        // An empty code fails validation with 400; the same message is then searched for in the
        // log.
        var (status, result) = await backend.Client.GetResult("api/wishlistName?wishlistCode=");

        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Equal("Wishlist code cannot be null!", result.ResultMessage);
        // The log line can appear after the response is sent, so the files are read up to 50
        // times, 200 ms apart (about 10 s), and the assert fails on the 50th try.
        for (var tries = 0; ; tries++)
        {
            // Today's files are matched by the date in their name; FileShare.ReadWrite lets them
            // be opened while the logger still holds them for writing.
            var lines = Directory.GetFiles(Startup.LogDir, $"Log_{DateTime.Now:yyyy-MM-dd}*")
                .SelectMany(file => new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)).ReadToEnd().Split('\n'));
            if (lines.Any(line => line.Contains("Wishlist code cannot be null!")))
                return;
            Assert.True(tries < 50, "No log line for the request.");
            await Task.Delay(200);
        }
    }

    [Fact]
    public async Task OtherPathsServeTheClientBuild()
    {
        var contentRoot = Directory.CreateTempSubdirectory("wishlist-client").FullName;
        Directory.CreateDirectory(Path.Combine(contentRoot, "ClientApp", "build"));
        File.WriteAllText(Path.Combine(contentRoot, "ClientApp", "build", "index.html"), "<div id=\"root\"></div>");
        // The derived host gets a temp content root holding only ClientApp/build/index.html, so
        // the 200 answer for a path outside api must be that file's text.
        using var factory = backend.Factory.WithWebHostBuilder(builder => builder.UseContentRoot(contentRoot));

        var response = await factory.CreateClient().GetAsync("wishlist/WL1001");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("<div id=\"root\"></div>", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task BravaDorNotConfiguredOrUnreachableAnswers500()
    {
        // Both factories inherit the fixture's setup and differ only in BravaDorApiURI: an empty
        // string triggers the not-configured message, and a free port with no listener gives a
        // refused connection whose text ends up in ResultMessage.
        using var notConfigured = BackendFixture.WithBravaDor(backend.Factory, "");
        using var unreachable = BackendFixture.WithBravaDor(backend.Factory, $"http://127.0.0.1:{BackendFixture.FreePort()}");

        var (status, result) = await notConfigured.CreateClient().GetResult("api/wishlistOwner?wishlistCode=WL1001");
        Assert.Equal(HttpStatusCode.InternalServerError, status);
        Assert.Equal("BravaDorApi not configured!", result.ResultMessage);

        (status, result) = await unreachable.CreateClient().GetResult("api/wishlistProducts?wishlistCode=WL1001");
        Assert.Equal(HttpStatusCode.InternalServerError, status);
        Assert.Contains("Connection refused", result.ResultMessage);
    }
}
