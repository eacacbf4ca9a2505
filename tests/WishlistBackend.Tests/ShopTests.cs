/*
 * Checks the shop-information endpoints end to end; each answer's Data is JSON text that the test
 * parses again.
 */
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WishlistBackend.Tests;

[Collection("Backend")]
public class ShopTests(BackendFixture backend)
{
    [Fact]
    public async Task CompanyInfo()
    {
        var (status, result) = await backend.Client.GetResult("api/company/companyInfo?companyId=2");

        Assert.Equal(HttpStatusCode.OK, status);
        // Data holds an object whose "data" property carries the company record, so the IBAN sits
        // two levels down.
        Assert.Equal("IT02A0301503200000003517230", (string)JObject.Parse(result.Data)["data"]!["IBAN"]!);
    }

    [Fact]
    public async Task StoreInfo()
    {
        var (status, result) = await backend.Client.GetResult("api/store/storeInfo?storeId=1");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal("ElriVel Milano", (string)JObject.Parse(result.Data)["data"]!["Name"]!);
    }

    [Fact]
    public async Task RegionCodes()
    {
        var (status, result) = await backend.Client.GetResult("api/regionCodes");

        Assert.Equal(HttpStatusCode.OK, status);
        // For region codes, Data is itself a JSON array of strings.
        Assert.Contains("RM", JsonConvert.DeserializeObject<List<string>>(result.Data)!);
    }
}
