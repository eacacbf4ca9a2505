/*
 * Checks the translation endpoints, which return a key-to-text dictionary serialized into
 * RestAPIResult.Data; the helper asserts 200 and deserializes it.
 */
using System.Net;
using ElriVel;
using Newtonsoft.Json;
using Xunit;

namespace WishlistBackend.Tests;

[Collection("Backend")]
public class TranslationTests(BackendFixture backend)
{
    private async Task<Dictionary<string, string>> Translation(string path)
    {
        var (status, result) = await backend.Client.GetResult(path);
        Assert.Equal(HttpStatusCode.OK, status);
        return JsonConvert.DeserializeObject<Dictionary<string, string>>(result.Data)!;
    }

    [Fact]
    public async Task ItalianAndEnglishHaveAllStrings()
    {
        var italian = await Translation("api/configurations/getTranslation?language=IT");
        // The codes are passed as "IT" and "en" to show the lookup accepts either case.
        var english = await Translation("api/configurations/getTranslation?language=en");

        // Sorting the keys compares the two key sets regardless of order, so the count of 58 holds
        // for Italian as well.
        Assert.Equal(58, english.Count);
        Assert.Equal(english.Keys.Order(), italian.Keys.Order());
        Assert.Equal("Add product", english["AddProduct"]);
        Assert.Equal("Aggiungi prodotto", italian["AddProduct"]);
        // Some entries are .NET format strings, here a currency with two decimals, not literal
        // text.
        Assert.Equal("{0:c2}", english["Price"]);
    }

    [Fact]
    public async Task LanguageWithoutTranslationAnswersEnglish()
    {
        Assert.Equal("Your Cart", (await Translation("api/configurations/getTranslation?language=fr"))["YourCart"]);
    }

    [Fact]
    public async Task DefaultTranslationFollowsTheSettingsLanguage()
    {
        Assert.Equal("Your Cart", (await Translation("api/configurations/getDefaultTranslation"))["YourCart"]);
        // Settings is a static shared by the whole collection, so the finally block puts the
        // language back to "EN", which StartTests also expects.
        SettingsApplication.Settings.Language = "it";
        try
        {
            Assert.Equal("Il tuo carrello", (await Translation("api/configurations/getDefaultTranslation"))["YourCart"]);
        }
        finally
        {
            SettingsApplication.Settings.Language = "EN";
        }
    }
}
