/*
 * Result that adds the wishlist's name as a plain string.
 */
namespace ElriVel.Models.Results
{
	public class GetWishlistNameResult : GenericResult
	{
        public string WishlistName { get; set; }
    }
}
