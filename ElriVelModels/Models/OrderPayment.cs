/*
 * One payment: a decimal amount and a payment type code string.
 */
namespace ElriVelModels
{
    public class OrderPayment
    {
        public decimal Amount { get; set; }
        public string PaymentTypeCode { get; set; }
        public OrderPayment()
        {
            
        }
    }
}
