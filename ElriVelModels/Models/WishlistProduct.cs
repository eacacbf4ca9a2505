/*
 * A product shown in a wishlist. It holds every property of OrderDetails, with the same names and
 * types, and adds two more: Description and ImageIcon. Because there is no shared base type,
 * copying between the two must set each property in turn.
 */
using System.Collections.Generic;

namespace ElriVelModels
{
    public class WishlistProduct
    {

        public string Barcode { get; set; }
        /// <summary>
        /// Description and ImageIcon are the two properties that OrderDetails lacks.
        /// </summary>
        public string Description { get; set; }
        public decimal DiscountValue { get; set; } = 0;
        public decimal GrossUnitValueVatIncluded { get; set; }
        public string ImageIcon { get; set; }
        public decimal NetRowValueVatIncluded { get; set; }
        public string Notes { get; set; }

        /// <summary>
        /// Null until assigned, like the matching list in OrderDetails.
        /// </summary>
        public List<OrderDetailDiscounts> OrderDetailDiscounts { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public decimal Quantity { get; set; }
        public short RowNumber { get; set; }
        public string VatCategoryId { get; set; }
        public decimal VatRate { get; set; }
        public decimal VatValue { get; set; }
        public decimal OriginalPrice { get;set; }

        public int StyleId { get; set; }


        public WishlistProduct()
        {
            
        }
    }
}
