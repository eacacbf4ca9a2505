/*
 * Result that adds the wishlist owner's name as a string.
 */
namespace ElriVel.Models.Results
{
	public class GetWishlistOwnerResult : GenericResult
	{
        public string WishlistOwnerName { get; set; }
    }
}
