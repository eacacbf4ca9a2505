/*
 * Delivery address type with no properties, used by WorkOrder.DeliveryAddress.
 */
namespace ElriVelModels
{
    public class DeliveryAddress
    {
        public DeliveryAddress()
        {
        }
    }
}
