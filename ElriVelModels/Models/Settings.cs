/*
 * Settings whose Language is "EN" unless a caller changes it.
 */
namespace ElriVelModels
{
    public class Settings
    {
        public string Language { get; set; } = "EN";
    }
}
