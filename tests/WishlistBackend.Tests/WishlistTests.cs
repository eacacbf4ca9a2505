using System.Net;
using System.Net.Sockets;
using System.Text;
using ElriVel.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WishlistBackend.Tests;

[Collection("Backend")]
public class WishlistTests(BackendFixture backend)
{
    /// <summary>
    /// The first four bytes of the PNG file signature; an icon counts as a PNG when its decoded
    /// Base64 starts with them.
    /// </summary>
    private static readonly byte[] PngSignature = [0x89, (byte)'P', (byte)'N', (byte)'G'];

    /// <summary>
    /// Asserts 200 and parses Data, which holds the wishlist as a JSON object.
    /// </summary>
    private async Task<JObject> Products(string wishlistCode)
    {
        var (status, result) = await backend.Client.GetResult($"api/wishlistProducts?wishlistCode={wishlistCode}");
        Assert.Equal(HttpStatusCode.OK, status);
        return JObject.Parse(result.Data);
    }

    private Task<HttpResponseMessage> Reserve(object reservation) =>
        backend.Client.PostAsync("api/updateWishlistProducts",
            new StringContent(JsonConvert.SerializeObject(reservation), Encoding.UTF8, "application/json"));

    /// <summary>
    /// Builds a reservation that passes validation by default, with a single-line cart. Each
    /// optional argument spoils one field, so every row of IncompleteReservations names a single
    /// cause.
    /// </summary>
    private static object Reservation(string wishlistCode, string barcode, int quantity, string deliveryMethod = "store",
        object deliveryInformation = null, string paymentMethod = "counter", bool personalInformation = true) => new
    {
        WishlistBarcode = wishlistCode,
        WishlistDeliveryMethod = deliveryMethod,
        WishlistDeliveryInformation = deliveryInformation,
        WishlistPaymentMethod = paymentMethod,
        WishlistPersonalInformation = personalInformation ? new { FirstName = "Anna", LastName = "Verdi" } : null,
        WishlistCartProducts = new[] { new { Barcode = barcode, Quantity = quantity } },
        WishlistMessage = "Best wishes!",
    };

    [Fact]
    public async Task ListsProductsWithDescriptionIconStoreAndCompany()
    {
        var wishlist = await Products("WL1001");

        // Packing the three fields into a tuple checks them in one assert.
        Assert.Equal((1, "S001", 1), ((int)wishlist["StoreId"]!, (string)wishlist["StoreCode"]!, (int)wishlist["CompanyId"]!));
        var product = wishlist["OrderDetails"]!.Single(detail => (string)detail["Barcode"]! == "8001000000011");
        Assert.Equal("Porcelain tea set", (string)product["ProductName"]!);
        Assert.Equal("Porcelain tea set for six.\nDishwasher safe.", (string)product["Description"]!);
        Assert.Equal(PngSignature, Convert.FromBase64String((string)product["ImageIcon"]!)[..4]);
    }

    /// <summary>
    /// An empty code and an unknown code both answer 400, each with its own message.
    /// </summary>
    [Theory]
    [InlineData("", "Wishlist code cannot be null!")]
    [InlineData("NOPE", "Wishlist NOPE not found.")]
    public async Task ProductsOfAMissingWishlistAnswer400(string wishlistCode, string message)
    {
        var (status, result) = await backend.Client.GetResult($"api/wishlistProducts?wishlistCode={wishlistCode}");

        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Equal(message, result.ResultMessage);
    }

    [Fact]
    public async Task ChecksWhetherAWishlistCodeIsValid()
    {
        Assert.Equal(HttpStatusCode.OK, (await backend.Client.GetResult("api/checkWishlistCodeValid?wishlistCode=WL1001")).Status);
        // Unlike wishlistProducts, this endpoint answers 404 for an unknown code.
        Assert.Equal(HttpStatusCode.NotFound, (await backend.Client.GetResult("api/checkWishlistCodeValid?wishlistCode=NOPE")).Status);
    }

    [Fact]
    public async Task ProductDescription()
    {
        var (status, result) = await backend.Client.GetResult("api/getWishlistProductDescription?barcode=8001000000035");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal("Three copper pans.\nFor every hob but induction.", result.Data);
    }

    [Fact]
    public async Task ProductImageIcon()
    {
        var (status, result) = await backend.Client.GetResult("api/getWishlistProductImageIcon?barcode=8001000000028");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(PngSignature, Convert.FromBase64String(result.Data)[..4]);
        // An empty barcode is rejected with its own message; only the message is checked.
        Assert.Equal("Product barcode cannot be null!", (await backend.Client.GetResult("api/getWishlistProductImageIcon?barcode=")).Result.ResultMessage);
    }

    [Fact]
    public async Task AReservationLowersTheOpenQuantityAndGetsAnOrderNumber()
    {
        // No work order exists for WL2002 until this test reserves one, so the first lookup
        // answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await backend.Client.GetResult("api/getOrderNumber?wishlistCode=WL2002")).Status);

        Assert.Equal(HttpStatusCode.OK, (await Reserve(Reservation("WL2002", "8001000000035", 1))).StatusCode);

        // Reserving 1 is expected to leave 2 open on the first order line.
        Assert.Equal(2m, (decimal)(await Products("WL2002"))["OrderDetails"]![0]!["Quantity"]!);
        var (status, result) = await backend.Client.GetResult("api/getOrderNumber?wishlistCode=WL2002");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.True(int.Parse(result.Data) > 0);

        // Asking for 3 when 2 are open is refused with 400, and the message shows the open
        // quantity as 2.0.
        var tooMany = await Reserve(Reservation("WL2002", "8001000000035", 3));
        Assert.Equal(HttpStatusCode.BadRequest, tooMany.StatusCode);
        Assert.Contains("2.0 still open", await tooMany.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Every row but the last keeps a valid cart and breaks one other field; the last asks for a
    /// barcode that is not on WL1001.
    /// </summary>
    public static TheoryData<object, string> IncompleteReservations => new()
    {
        { Reservation("WL1001", "8001000000028", 1, deliveryMethod: ""), "Missing delivery method!" },
        { Reservation("WL1001", "8001000000028", 1, deliveryMethod: "custom"), "Please complete the shipping adress!" },
        { Reservation("WL1001", "8001000000028", 1, deliveryMethod: "custom", deliveryInformation: new { Adress = " ", City = "Roma", ContactName = "Anna", PostalCode = "00186", RegionCode = "RM" }), "Please re-check the shipping adress!" },
        { Reservation("WL1001", "8001000000028", 1, paymentMethod: null), "Wishlist's payment method missing." },
        { Reservation("WL1001", "8001000000028", 1, personalInformation: false), "Wishlist's personal information missing." },
        { Reservation("WL1001", "8001000000035", 1), "Product 8001000000035 is not on wishlist WL1001." },
    };

    [Theory]
    [MemberData(nameof(IncompleteReservations))]
    public async Task AnIncompleteReservationAnswers400(object reservation, string message)
    {
        var response = await Reserve(reservation);

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // The body is parsed directly because the POST goes through Reserve, not GetResult.
        Assert.Equal(message, (string)JObject.Parse(await response.Content.ReadAsStringAsync())["ResultMessage"]!);
    }

    [Fact]
    public async Task WishlistName()
    {
        Assert.Equal("Giulia & Marco's wedding", (await backend.Client.GetResult("api/wishlistName?wishlistCode=WL1001")).Result.Data);
    }

    [Fact]
    public async Task WishlistOwner()
    {
        Assert.Equal("Luca Bianchi", (await backend.Client.GetResult("api/wishlistOwner?wishlistCode=WL2002")).Result.Data);
    }

    /// <summary>
    /// A bare TcpListener plays BravaDor: it accepts the helper's connection, reads the request
    /// without checking it, and sends one fixed response.
    /// </summary>
    [Theory]
    [InlineData("GET")]
    [InlineData("POST")]
    public async Task ACallToBravaDorClosesItsConnectionWhenDone(string method)
    {
        using var bravaDor = new TcpListener(IPAddress.Loopback, 0);
        bravaDor.Start();
        var uri = $"http://127.0.0.1:{((IPEndPoint)bravaDor.LocalEndpoint).Port}/EOrders/GetOrderNotes";
        // The call is started before accepting, so its request is already on the way when
        // AcceptSocketAsync waits; it is awaited only after the response has been sent.
        var call = method == "GET" ? RestAPIHelper.GetFromURIAsync(uri) : RestAPIHelper.PostDataAsync(new StringContent("{}"), uri);

        using var connection = await bravaDor.AcceptSocketAsync();
        var buffer = new byte[4096];
        await connection.ReceiveAsync(buffer);
        // Content-Length 2 matches the body "ok", so the client can finish reading without the
        // server closing the connection.
        await connection.SendAsync("HTTP/1.1 200 OK\r\nContent-Length: 2\r\n\r\nok"u8.ToArray());
        Assert.Equal("ok", await call);

        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        // ReceiveAsync returns 0 once the client has closed its side; if the connection stays
        // open, the 10 s token cancels the read and the test fails.
        while (await connection.ReceiveAsync(buffer, SocketFlags.None, timeout.Token) > 0) { }
    }
}
