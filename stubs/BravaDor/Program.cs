// Stand-in for the BravaDor API, the shop's ERP, which can't be had here: a small working server on this
// machine that answers the calls of the wishlist back end from the data in its DataFile, kept in memory.
using ElriVel.Models;
using ElriVel.Models.Results;
using ElriVelModels;
using ElriVelModels.Enums;
using Newtonsoft.Json;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://localhost:5100");
var data = JsonConvert.DeserializeObject<BravaDorData>(File.ReadAllText(
    Path.Combine(builder.Environment.ContentRootPath, builder.Configuration["DataFile"] ?? "data.json")));
var workOrders = new List<WorkOrder>();
var app = builder.Build();

IResult Answer(GenericResult result) =>
    Results.Content(JsonConvert.SerializeObject(result), "application/json", null, (int)result.ResultCode);

GenericResult Failure(ResultCodes resultCode, string message) =>
    new GenericResult { ResultCode = resultCode, ResultMessage = message };

IResult Find<T>(Dictionary<string, T> items, string key, string what, Func<T, GenericResult> found) =>
    Answer(items.TryGetValue(key ?? "", out var item) ? found(item) : Failure(ResultCodes.RESOURCE_NOT_FOUND, $"{what} {key} not found."));

IResult FindWishlist(string wishlistCode, Func<Wishlist, GenericResult> found) =>
    Find(data.Wishlists, wishlistCode, "Wishlist", found);

app.MapGet("/api/EOrders/GetWishlist", (string wishlistCode) => FindWishlist(wishlistCode, wishlist =>
    new GenericResult { ResultCode = ResultCodes.OK, ResultMessage = $"Wishlist {wishlistCode} found." }));

app.MapGet("/api/EOrders/GetWishlistProducts", (string wishlistCode) => FindWishlist(wishlistCode, wishlist =>
    new GetWishlistOrderDetailsResult
    {
        ResultCode = ResultCodes.OK,
        ResultMessage = "OK",
        OrderDetails = wishlist.OrderDetails,
        StoreId = wishlist.StoreId,
        StoreCode = wishlist.StoreCode,
        CompanyId = wishlist.CompanyId
    }));

app.MapGet("/api/EOrders/GetOrderNotes", (string wishlistCode) => FindWishlist(wishlistCode, wishlist =>
    new GetWishlistNameResult { ResultCode = ResultCodes.OK, ResultMessage = "OK", WishlistName = wishlist.WishlistName }));

app.MapGet("/api/EOrders/GetWishlistOwner", (string wishlistCode) => FindWishlist(wishlistCode, wishlist =>
    new GetWishlistOwnerResult { ResultCode = ResultCodes.OK, ResultMessage = "OK", WishlistOwnerName = wishlist.WishlistOwnerName }));

app.MapPost("/api/EOrders/UpdateWishlist", async (string wishlistCode, HttpRequest request) =>
{
    var reservation = JsonConvert.DeserializeObject<WishlistProductReservation>(await new StreamReader(request.Body).ReadToEndAsync());
    return FindWishlist(wishlistCode, wishlist => Reserve(wishlistCode, wishlist, reservation));
});

GenericResult Reserve(string wishlistCode, Wishlist wishlist, WishlistProductReservation reservation)
{
    if (reservation?.WishlistCartProducts == null || reservation.WishlistCartProducts.Count == 0)
        return Failure(ResultCodes.BAD_REQUEST, "The reservation has no products.");

    lock (workOrders)
    {
        var rows = reservation.WishlistCartProducts.GroupBy(row => row.Barcode).Select(group => (
            Barcode: group.Key,
            Quantity: group.Sum(row => row.Quantity),
            Detail: wishlist.OrderDetails.FirstOrDefault(detail => detail.Barcode == group.Key))).ToList();
        foreach (var (barcode, quantity, detail) in rows)
        {
            if (detail == null)
                return Failure(ResultCodes.RESOURCE_NOT_FOUND, $"Product {barcode} is not on wishlist {wishlistCode}.");
            if (quantity <= 0 || quantity > detail.Quantity)
                return Failure(ResultCodes.BAD_REQUEST, $"Cannot reserve {quantity} of product {barcode}: {detail.Quantity} still open.");
        }
        foreach (var (_, quantity, detail) in rows)
            detail.Quantity -= quantity;

        var orderId = Guid.NewGuid();
        workOrders.Add(new WorkOrder
        {
            Code = orderId.ToString(),
            Barcode = wishlistCode,
            CreateTime = DateTime.Now,
            DeliveryStoreCode = wishlist.StoreCode,
            Notes = reservation.WishlistMessage,
            OrderDetails = reservation.WishlistCartProducts,
            OrderNumber = workOrders.Count + 1
        });
        return new SaveWorkOrderResult
        {
            ResultCode = ResultCodes.OK,
            ResultMessage = $"Work order {workOrders.Count} saved for wishlist {wishlistCode}.",
            OrderId = orderId
        };
    }
}

app.MapGet("/api/EOrders/GetOrderNumber", (string wishlistCode) =>
{
    lock (workOrders)
    {
        var workOrder = workOrders.LastOrDefault(order => order.Barcode == wishlistCode);
        return Answer(workOrder == null
            ? Failure(ResultCodes.RESOURCE_NOT_FOUND, $"No work order saved for wishlist {wishlistCode}.")
            : new GetWorkOrderNumberResult { ResultCode = ResultCodes.OK, ResultMessage = "OK", OrderNumber = workOrder.OrderNumber });
    }
});

app.MapGet("/api/EProducts/GetProductDescription", (string barcode) => Find(data.Products, barcode, "Product", product =>
    new GetWishlistProductDescriptionResult { ResultCode = ResultCodes.OK, ResultMessage = "OK", Description = product.Description }));

app.MapGet("/api/EProducts/GetProductImageIcon", (string barcode) => Find(data.Products, barcode, "Product", product =>
    new GetWishlistProductImageResult { ResultCode = ResultCodes.OK, ResultMessage = "OK", ImageIcon = product.ImageIcon }));

app.MapGet("/api/ECompanies/GetCompanyInfo", (string companyId) => Find(data.Companies, companyId, "Company", company =>
    new GetCompanyInfoResult { ResultCode = ResultCodes.OK, ResultMessage = "OK", Company = company }));

app.MapGet("/api/EStores/GetStoreInfo", (string storeId) => Find(data.Stores, storeId, "Store", store =>
    new GetStoreInfoResult { ResultCode = ResultCodes.OK, ResultMessage = "OK", Store = store }));

app.MapGet("/api/Cities/GetRegionCodes", () =>
    Answer(new GetRegionCodesResult { ResultCode = ResultCodes.OK, ResultMessage = JsonConvert.SerializeObject(data.RegionCodes) }));

app.Run();

class BravaDorData
{
    public Dictionary<string, Wishlist> Wishlists { get; set; }
    public Dictionary<string, Product> Products { get; set; }
    public Dictionary<string, Company> Companies { get; set; }
    public Dictionary<string, Store> Stores { get; set; }
    public List<string> RegionCodes { get; set; }
}

class Wishlist
{
    public string WishlistOwnerName { get; set; }
    public string WishlistName { get; set; }
    public int StoreId { get; set; }
    public string StoreCode { get; set; }
    public int CompanyId { get; set; }
    public List<OrderDetails> OrderDetails { get; set; }
}

class Product
{
    public string Description { get; set; }
    public string ImageIcon { get; set; }
}
