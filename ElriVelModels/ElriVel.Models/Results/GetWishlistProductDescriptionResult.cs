/*
 * Result that adds a product description string, named like WishlistProduct.Description.
 */
namespace ElriVel.Models.Results
{
    public class GetWishlistProductDescriptionResult : GenericResult
    {
        public string Description { get; set; }
    }
}
