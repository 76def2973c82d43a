using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// the serialization sessions, the package pool and the settings are static: the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlviVik.XAMLUtilities.Tests
{
    public static class TestHome
    {
        public static string RealDataHome { get; private set; }

        public static string DataHome { get; private set; }

        [ModuleInitializer]
        internal static void PointSettingsAtATemporaryHome()
        {
            RealDataHome = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            DataHome = Path.Combine(Path.GetTempPath(), "AlviVik.XAMLUtilities.Tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataHome);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(DataHome, true);
        }
    }
}
