/*
 * One discount on an order line: a cause code and its decimal amount.
 */
namespace ElriVelModels
{
    public class OrderDetailDiscounts
    {
        public string DiscountCauseCode { get; set; }
        public decimal DiscountValue { get; set; }

        public OrderDetailDiscounts() { }
        
    }
}
