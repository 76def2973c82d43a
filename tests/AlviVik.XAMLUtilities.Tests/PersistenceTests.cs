/*
 * Covers saving and loading through a ModelRoot. Library is one shared instance whose Config each
 * test replaces, and each test runs in its own temporary folder, set as working directory and as
 * configuration home in the constructor and put back in Dispose. The tests cover header-only list
 * loads whose bodies come later, XML export and import, separate official and custom stores with
 * backups, nested names kept in package files, and BufferedStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.CompilerServices;
using AlviVik.XAMLUtilities;
using Xunit;

namespace AlviVik.XAMLUtilities.Tests
{
    public class PersistenceTests : IDisposable
    {
        /// <summary>
        /// GetKnownTypes lists Tome, the type every test here saves.
        /// </summary>
        public class Library : ModelRoot
        {
            public override IList<Type> GetKnownTypes() { return new List<Type> { typeof(Tome) }; }
        }

        public class Tome : BaseUserDataObject<Library>
        {
            public static PropertyUpdatePropertyData TextProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Tome), "Text");

            private string _Text;
            /// <summary>
            /// Text is marked HandleBody, so a header-only load leaves it null until EnsureBody
            /// reads it.
            /// </summary>
            [Serialize(Modes = SerializationMode.HandleBody)]
            public string Text { get { return TextProperty.GetPropertyValue(this, ref _Text); } set { TextProperty.UpdatePropertyValue(this, ref _Text, value); } }

            public override string DefaultExtension { get { return ".tome"; } }
        }

        /// <summary>
        /// Creates the shared Library once at module load, before any test asks for
        /// ModelRoots&lt;Library&gt;.Instance.
        /// </summary>
        [ModuleInitializer]
        internal static void RegisterModelRoots()
        {
            ModelRoots<Library>.EnsureInstance();
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own random folder and
        /// records its own values to put back.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string workingDirectory = Environment.CurrentDirectory;
        private readonly string userConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        /// <summary>
        /// The "user" subfolder becomes the configuration home; custom data and backups end up
        /// under user/AdventureTools in it.
        /// </summary>
        public PersistenceTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "user"));
            Environment.CurrentDirectory = folder;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "user"));
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = workingDirectory;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", userConfig);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Each test sets the shared instance's Config, so nothing of another test's settings is
        /// carried over.
        /// </summary>
        private Library OpenLibrary(ModelRootConfig config)
        {
            var library = ModelRoots<Library>.Instance;
            library.Config = config;
            return library;
        }

        /// <summary>
        /// Stores each name as a file under the test folder, with the extension ".data".
        /// </summary>
        private Library OpenLibrary()
        {
            return OpenLibrary(new ModelRootConfig { StreamSource = new FileStreamSourceWithBase { BaseFilePath = folder, Extension = ".data" } });
        }

        /// <summary>
        /// Loads the "Shelf" list, official or custom, with HandleHeader, leaving bodies to be
        /// loaded later.
        /// </summary>
        private static Tome[] LoadShelf(Library library, bool official)
        {
            return library.Config.ListLoader.DeserializeList<Tome>(library, library.Config.ListLoader, "Shelf", official, SerializationMode.HandleHeader);
        }

        /// <summary>
        /// The saved tomes come back with their names but without Text. Once the tome is given the
        /// library as Owner, EnsureBody fills in "Vega" and sets IsBodyLoaded.
        /// </summary>
        [Fact]
        public void ListItemsLoadTheirBodiesOnDemand()
        {
            var library = OpenLibrary();
            var tomes = new List<Tome> { new Tome { ID = "t1", Name = "Runes", Text = "Fehu" }, new Tome { ID = "t2", Name = "Stars", Text = "Vega" } };
            library.Serialize(library.Config.ListLoader, "Shelf", true, tomes, null, null);

            var loaded = LoadShelf(library, true);
            Assert.Equal(new[] { "Runes", "Stars" }, loaded.Select(t => t.Name));
            Assert.Null(loaded[1].Text);

            loaded[1].Owner = library;
            loaded[1].EnsureBody();
            Assert.Equal(("Vega", true), (loaded[1].Text, loaded[1].IsBodyLoaded));
        }

        /// <summary>
        /// Export writes an XML file, and LoadObjectFromXml returns the tome with ID, name and body
        /// already loaded.
        /// </summary>
        [Fact]
        public void AnExportedObjectLoadsBack()
        {
            var library = OpenLibrary();
            var file = Path.Combine(folder, "runes.tome");

            new Tome { Owner = library, ID = "t1", Name = "Runes", Text = "Fehu" }.Export(file);
            var back = library.LoadObjectFromXml<Tome>(file);

            Assert.StartsWith("<?xml", File.ReadAllText(file));
            Assert.Equal(("t1", "Runes", "Fehu", true), (back.ID, back.Name, back.Text, back.IsBodyLoaded));
        }

        /// <summary>
        /// With DataRoot "Data" the official shelf goes to Data/Shelf.data, and the custom shelf is
        /// kept apart and loads on its own. EnsureBackup copies the custom data into the user
        /// folder under the backup's name.
        /// </summary>
        [Fact]
        public void OfficialAndCustomDataKeepTheirOwnStoresAndCustomDataIsBackedUp()
        {
            var library = OpenLibrary(new ModelRootConfig { DataRoot = "Data" });
            library.Serialize(library.Config.ListLoader, "Shelf", true, new[] { new Tome { ID = "t1", Name = "Runes" } }, null, null);
            library.Serialize(library.Config.ListLoader, "Shelf", false, new[] { new Tome { ID = "t2", Name = "Diary" } }, null, null);
            library.Config.EnsureBackup("Backup");

            Assert.Equal("Runes", LoadShelf(library, true).Single().Name);
            Assert.Equal("Diary", LoadShelf(library, false).Single().Name);
            Assert.True(File.Exists(Path.Combine(folder, "Data", "Shelf.data")));
            Assert.True(File.Exists(Path.Combine(folder, "user", "AdventureTools", "Backup", "Shelf.data")));
        }

        /// <summary>
        /// With ExportText, "Notes/first" and "Notes/second" become parts /first.data and
        /// /second.data of Notes.package. Once a plain file Notes/first.data exists, it is read
        /// instead of the package part. A missing part, a missing package and a missing plain file
        /// each make Open return null.
        /// </summary>
        [Fact]
        public void NestedStreamsArePartsOfAPackageOnDiskUnlessAPlainFileIsThere()
        {
            var source = new FileStreamSourceWithBase { BaseFilePath = folder, Extension = ".data" };
            var library = OpenLibrary(new ModelRootConfig { ExportText = true, StreamSource = source });
            library.Serialize(library.Config.ListLoader, Path.Combine("Notes", "first"), true, "one", null, null);
            Assert.Equal("one", library.Deserialize(library.Config.ListLoader, Path.Combine("Notes", "first"), true, SerializationMode.HandleHeader, null, null, typeof(string)));
            library.Serialize(library.Config.ListLoader, Path.Combine("Notes", "second"), true, "two", null, null);
            using (var package = Package.Open(Path.Combine(folder, "Notes.package"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.Equal(new[] { "/first.data", "/second.data" }, package.GetParts().Select(p => p.Uri.ToString()).OrderBy(u => u));
            }

            Directory.CreateDirectory(Path.Combine(folder, "Notes"));
            File.WriteAllText(Path.Combine(folder, "Notes", "first.data"), "<string>loose</string>");
            Assert.Equal("loose", library.Deserialize(library.Config.ListLoader, Path.Combine("Notes", "first"), true, SerializationMode.HandleHeader, null, null, typeof(string)));

            Assert.Null(source.Open(Path.Combine("Notes", "third"), true, FileMode.Open, FileAccess.Read));
            Assert.Null(source.Open(Path.Combine("Songs", "first"), true, FileMode.Open, FileAccess.Read));
            Assert.Null(source.Open("third", true, FileMode.Open, FileAccess.Read));
        }

        [Fact]
        public void ABufferedStreamGivesItsBufferedBytesBeforeTheRest()
        {
            // The first holds 3 of 5 bytes in Buffer; the second asks for 8 but only 2 exist.
            var stream = new BufferedStream(3, new MemoryStream(new byte[] { 1, 2, 3, 4, 5 }));
            var shortStream = new BufferedStream(8, new MemoryStream(new byte[] { 1, 2 }));

            Assert.Equal(new byte[] { 1, 2, 3 }, stream.Buffer);
            // Reading still starts with the buffered bytes and then goes on to the rest, so
            // nothing is lost or read twice.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, ReadAll(stream));
            Assert.Equal(new byte[] { 1, 2 }, ReadAll(shortStream));
        }

        private static byte[] ReadAll(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }

        /// <summary>
        /// A backup taken before any custom data exists creates no folder. The backup taken after
        /// "Old" is not replaced by the second call after "New", so reading the shelf with DataRoot
        /// pointed at the backup gives "Old".
        /// </summary>
        [Fact]
        public void ABackupIsTakenOnceAndOnlyOfCustomData()
        {
            var config = new ModelRootConfig { DataRoot = "Data" };
            var library = OpenLibrary(config);
            config.EnsureBackup("Empty");
            library.Serialize(config.ListLoader, "Shelf", false, new[] { new Tome { ID = "t1", Name = "Old" } }, null, null);
            config.EnsureBackup("Backup");
            library.Serialize(config.ListLoader, "Shelf", false, new[] { new Tome { ID = "t1", Name = "New" } }, null, null);
            config.EnsureBackup("Backup");

            Assert.False(Directory.Exists(Path.Combine(folder, "user", "AdventureTools", "Empty")));
            config.DataRoot = "Backup";
            Assert.Equal("Old", LoadShelf(library, false).Single().Name);
        }
    }
}
