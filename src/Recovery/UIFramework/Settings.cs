namespace PrinoVex.UIFramework
{
    /// <summary>
    /// The program's settings, read from the appSettings of its configuration file.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The value of a setting, or null when it is missing.
        /// </summary>
        public static string GetSettingValue(string p_strName)
        {
            return System.Configuration.ConfigurationManager.AppSettings[p_strName];
        }
    }
}
