/*
 * Request to reserve wishlist products. It bundles the wishlist barcode, delivery and personal
 * information, delivery and payment method strings, the cart lines and a free-text message. The
 * two methods are plain strings, so the type itself checks no allowed values.
 */
using System.Collections.Generic;

namespace ElriVelModels
{
    public class WishlistProductReservation
    {
        public string WishlistBarcode {  get; set; }
        public WishlistDeliveryInformation WishlistDeliveryInformation { get; set; } 
        public string WishlistDeliveryMethod { get; set; } 
        public string WishlistPaymentMethod { get; set; }
        public WishlistPersonalInformation WishlistPersonalInformation { get; set; }
        /// <summary>
        /// Cart lines are OrderDetails, not WishlistProduct, so the two wishlist-only fields are
        /// not carried.
        /// </summary>
        public List<OrderDetails> WishlistCartProducts { get; set; }
        public string WishlistMessage { get; set; }

        public WishlistProductReservation()
        {

        }
    }
}
