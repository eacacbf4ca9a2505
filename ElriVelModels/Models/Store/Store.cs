/*
 * Holds a store's code, name and address as plain settable strings.
 */
namespace ElriVel.Models
{
    public class Store
    {
        public string StoreCode { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
    }
}
