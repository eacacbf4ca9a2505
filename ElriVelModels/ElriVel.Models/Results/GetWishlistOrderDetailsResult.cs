/*
 * Result that returns a wishlist's order lines together with the store id, store code and company
 * id they belong to. The OrderDetails list stays null until a caller assigns it.
 */
using System.Collections.Generic;
using ElriVelModels;

namespace ElriVel.Models.Results
{
	public class GetWishlistOrderDetailsResult : GenericResult
	{
        public List<OrderDetails> OrderDetails { get; set; }
        public int StoreId { get; set; }
        public string StoreCode { get; set; }
        public int CompanyId { get; set; }
    }
}
