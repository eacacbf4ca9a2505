/*
 * Holder type that has no properties, only an empty constructor.
 */
namespace ElriVelModels
{
    public class GeneralInformation
    {
        public GeneralInformation()
        {
        }
    }
}
