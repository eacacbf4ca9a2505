/*
 * Loads the application settings once per process from a JSON file in the user's local application
 * data folder. The static constructor creates that folder and writes a default Settings object
 * when the file is missing, and otherwise deserializes the file into the shared static Settings
 * property.
 */
using ElriVelModels;
using Newtonsoft.Json;
using System;
using System.IO;

namespace ElriVel
{
    public class SettingsApplication
    {
        #region [ attributes and constructors ]

        public static Settings Settings { get; set; }
        public static string SettingsFile { get; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IPosWishlist", "settings.json");

        static SettingsApplication()
        {
            try
            {
                // creates the settings file if it does not exist
                if (!File.Exists(SettingsFile))
                {
                    // The directory must exist before WriteAllText, which does not create folders.
                    Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
                    Settings = new Settings();
                    File.WriteAllText(SettingsFile, JsonConvert.SerializeObject(Settings));
                }
                else
                {
                    string settingsString = File.ReadAllText(SettingsFile);
                    // A blank or whitespace-only file leaves Settings null.
                    if (!string.IsNullOrEmpty(settingsString.Trim()))
                        Settings = JsonConvert.DeserializeObject<Settings>(settingsString);
                }
            }
            catch (Exception ex)
            {
                // Only the message survives here, and an exception leaving a static constructor
                // reaches callers as a TypeInitializationException.
                throw new Exception(ex.Message);
            }
        }

        #endregion
    }
}
