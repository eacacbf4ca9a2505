/*
 * Company data holding a numeric bank id and an IBAN string.
 */
namespace ElriVel.Models
{
    public class Company
    {
        public int BankId { get; set; }
        public string IBAN { get; set; }
    }
}
