/*
 * Checks that properties marked SettingProperty are stored in application settings when they are
 * set, and that a fresh object reads them back after the stores reload, with no explicit save
 * call. Zoom uses ViewerSettings, while LastFile names no settings type, so ReloadAll rereads both
 * ViewerSettings.Default and SettingsPool.GetSettings(null). For objects that implement
 * ISettingsObject, SettingName prefixes the setting keys.
 */
using System.Configuration;
using System.IO;
using AlviVik.XAMLUtilities;
using Xunit;

namespace AlviVik.XAMLUtilities.Tests
{
    public class ViewerSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so all callers share a single thread-safe settings
        /// object.
        /// </summary>
        private static ViewerSettings defaultInstance = (ViewerSettings)Synchronized(new ViewerSettings());

        public static ViewerSettings Default { get { return defaultInstance; } }

        [UserScopedSetting]
        public string Theme { get { return (string)this["Theme"]; } set { this["Theme"] = value; } }
    }

    public class Viewer : BaseOwnedObject
    {
        public static PropertyUpdatePropertyData ZoomProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Viewer), "Zoom");
        public static PropertyUpdatePropertyData LastFileProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Viewer), "LastFile");

        private int _Zoom;
        /// <summary>
        /// SettingsType sends Zoom to ViewerSettings. LastFile names no type and is stored in the
        /// settings returned by SettingsPool.GetSettings(null).
        /// </summary>
        [SettingProperty(SettingsType = typeof(ViewerSettings))]
        public int Zoom { get { return ZoomProperty.GetPropertyValue(this, ref _Zoom); } set { ZoomProperty.UpdatePropertyValue(this, ref _Zoom, value); } }

        private string _LastFile;
        [SettingProperty]
        public string LastFile { get { return LastFileProperty.GetPropertyValue(this, ref _LastFile); } set { LastFileProperty.UpdatePropertyValue(this, ref _LastFile, value); } }
    }

    public class Pane : Viewer, ISettingsObject
    {
        /// <summary>
        /// Prefixes this object's setting keys. For example, Zoom on the "Left" pane is stored as
        /// "Left.Zoom".
        /// </summary>
        public string SettingName { get; set; }
    }

    public class SettingsTests
    {
        /// <summary>
        /// Reload throws away in-memory values and rereads storage, so the assertions that follow
        /// see only what was actually stored.
        /// </summary>
        private static void ReloadAll()
        {
            ViewerSettings.Default.Reload();
            SettingsPool.GetSettings(null).Reload();
        }

        [Fact]
        public void SettingPropertiesSurviveASaveAndAReload()
        {
            new Viewer { Zoom = 150, LastFile = "campaign.xml" };

            ReloadAll();

            var again = new Viewer();
            Assert.Equal(150, again.Zoom);
            Assert.Equal("campaign.xml", again.LastFile);
            // The per-user config file is expected under TestHome.DataHome, with nothing written
            // to the same relative path under RealDataHome.
            var file = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            Assert.StartsWith(TestHome.DataHome, file);
            Assert.True(File.Exists(file));
            Assert.NotEqual(TestHome.RealDataHome, TestHome.DataHome);
            Assert.False(File.Exists(TestHome.RealDataHome + file.Substring(TestHome.DataHome.Length)));
        }

        [Fact]
        public void SettingNamesTakeTheObjectsPrefixAndUnsetSettingsReadAsDefaults()
        {
            new Pane { SettingName = "Left", Zoom = 80, LastFile = "left.xml" };
            new Pane { SettingName = "Right", Zoom = 120 };

            ReloadAll();

            var left = new Pane { SettingName = "Left" };
            var right = new Pane { SettingName = "Right" };
            Assert.Equal(80, left.Zoom);
            Assert.Equal("left.xml", left.LastFile);
            Assert.Equal(120, right.Zoom);
            Assert.Null(right.LastFile);
            // A prefix that was never stored reads as the type's default, which is 0.
            Assert.Equal(0, new Pane { SettingName = "Unset" }.Zoom);
            Assert.Equal(80, ViewerSettings.Default["Left.Zoom"]);
        }
    }
}
