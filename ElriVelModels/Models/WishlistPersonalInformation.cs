/*
 * Carries a person's first and last name, as sent in a reservation.
 */
namespace ElriVelModels
{
    public class WishlistPersonalInformation
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
