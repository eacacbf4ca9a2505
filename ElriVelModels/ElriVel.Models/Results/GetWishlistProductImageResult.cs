/*
 * Result that adds an image string, named like WishlistProduct.ImageIcon.
 */
namespace ElriVel.Models.Results
{
	public class GetWishlistProductImageResult: GenericResult
	{
        public string ImageIcon { get; set; }
        
    }
}
