using System.Collections.Specialized;
using System.Configuration;

namespace AlviVik.XAMLUtilities.Properties
{
    /// <summary>
    /// The library's user settings, and the default home of <see cref="SettingProperty"/> values
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The names of the info popups the user asked not to see again
        /// </summary>
        [UserScopedSetting]
        public StringCollection HiddenInfoPopups
        {
            get { return (StringCollection)this["HiddenInfoPopups"]; }
            set { this["HiddenInfoPopups"] = value; }
        }
    }
}
