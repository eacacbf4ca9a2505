/*
 * Delivery details for a wishlist order, kept as plain strings: address, city, contact name, note,
 * postal code and region code.
 */
namespace ElriVelModels
{
    public class WishlistDeliveryInformation
    {
        /// <summary>
        /// The property is spelled Adress, and any code or payload that binds by name must use that
        /// exact spelling.
        /// </summary>
        public string Adress { get; set; }
        public string City { get; set; }
        public string ContactName { get; set; }
        public string Note { get; set; }
        public string PostalCode { get; set; }
        public string RegionCode { get; set; }
        public WishlistDeliveryInformation()
        {
        }
    }
}
