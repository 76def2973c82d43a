/*
 * Round-trips model objects through a Chronicle model root whose streams are .data files in a
 * random temporary folder, then checks what was written and what comes back. OpenChronicle takes
 * the Chronicle from ModelRoots<Chronicle>.Instance and gives it a fresh Config pointing at the
 * folder. RoundTrip and Load then write and read named streams through that config's ListLoader.
 * The nested types give the serializer varied input: update-tracked properties, subclasses,
 * built-in value shapes, a type with its own extra serializer and an XSL upgrade loader. Dispose
 * removes the folder, and xUnit builds a new class instance for each test, so each test gets its
 * own folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using AlviVik.XAMLUtilities;
using Xunit;

namespace AlviVik.XAMLUtilities.Tests
{
    public class SerializationTests : IDisposable
    {
        public enum Alignment { Lawful, Neutral, Chaotic }

        public class Chronicle : ModelRoot
        {
            /// <summary>
            /// These are the types a stream may name in xsi:type. Stray is left out on purpose: the
            /// xsi:type test relies on that to see an unknown subtype fall back to the declared
            /// property type.
            /// </summary>
            public override IList<Type> GetKnownTypes() { return new List<Type> { typeof(Adventurer), typeof(Familiar), typeof(Satchel), typeof(Scroll) }; }
        }

        /// <summary>
        /// Each property keeps its value in a private field but reads and writes it through a
        /// static descriptor, passing the field by ref. Companion is typed as Adventurer, so one
        /// object can nest another or a subclass.
        /// </summary>
        public class Adventurer : BaseOwnedObject
        {
            /// <summary>
            /// Each descriptor is looked up once, keyed by this type and the property's name
            /// string.
            /// </summary>
            public static PropertyUpdatePropertyData NameProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Adventurer), "Name");
            public static PropertyUpdatePropertyData LevelProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Adventurer), "Level");
            public static PropertyUpdatePropertyData AlignmentProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Adventurer), "Alignment");
            public static PropertyUpdatePropertyData NotesProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Adventurer), "Notes");
            public static PropertyUpdatePropertyData CompanionProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Adventurer), "Companion");

            private string _Name;
            [Serialize]
            public string Name { get { return NameProperty.GetPropertyValue(this, ref _Name); } set { NameProperty.UpdatePropertyValue(this, ref _Name, value); } }

            private int _Level;
            [Serialize]
            public int Level { get { return LevelProperty.GetPropertyValue(this, ref _Level); } set { LevelProperty.UpdatePropertyValue(this, ref _Level, value); } }

            private Alignment _Alignment;
            [Serialize]
            public Alignment Alignment { get { return AlignmentProperty.GetPropertyValue(this, ref _Alignment); } set { AlignmentProperty.UpdatePropertyValue(this, ref _Alignment, value); } }

            private List<string> _Notes;
            [Serialize]
            public List<string> Notes { get { return NotesProperty.GetPropertyValue(this, ref _Notes); } set { NotesProperty.UpdatePropertyValue(this, ref _Notes, value); } }

            private Adventurer _Companion;
            [Serialize]
            public Adventurer Companion { get { return CompanionProperty.GetPropertyValue(this, ref _Companion); } set { CompanionProperty.UpdatePropertyValue(this, ref _Companion, value); } }
        }

        /// <summary>
        /// Species is a plain auto-property, so the xsi:type test shows that a subclass's own
        /// members are restored once the subclass type is recognised.
        /// </summary>
        public class Familiar : Adventurer
        {
            [Serialize]
            public string Species { get; set; }
        }

        public class Stray : Adventurer
        {
        }

        /// <summary>
        /// Each member exercises a different built-in serializer: bool, double, byte and int
        /// arrays, a dictionary, a list of pairs, a single pair and an object-typed value.
        /// </summary>
        public class Satchel
        {
            [Serialize] public bool Cursed { get; set; }
            [Serialize] public double Weight { get; set; }
            [Serialize] public byte[] Seal { get; set; }
            [Serialize] public int[] Coins { get; set; }
            [Serialize] public Dictionary<string, int> Potions { get; set; }
            [Serialize] public List<KeyValuePair<string, int>> Gems { get; set; }
            [Serialize] public KeyValuePair<string, int> Key { get; set; }
            [Serialize] public object Trinket { get; set; }
        }

        /// <summary>
        /// The attribute adds ScrollInformation as an extra serializer, so a full export starts
        /// with its Words element, ahead of the properties.
        /// </summary>
        [DataSerializer(null, typeof(ScrollInformation))]
        public class Scroll
        {
            /// <summary>
            /// Text is written only in body mode, which is why the header stream holds Title alone.
            /// </summary>
            [Serialize(Modes = SerializationMode.HandleBody)]
            public string Text { get; set; }

            [Serialize(Order = 1, Modes = SerializationMode.HandleHeader)]
            public string Title { get; set; }

            [Serialize(Order = 2, CallShouldSerialize = true)]
            public string Author { get; set; }
            /// <summary>
            /// Found through CallShouldSerialize. With Author "anonymous" it returns false and
            /// Author is left out; after the change to "Mira" it is written.
            /// </summary>
            private bool ShouldSerializeAuthor() { return Author != "anonymous"; }
        }

        public class ScrollInformation : InformationalDataSerializer<Scroll>
        {
            /// <summary>
            /// Counts words by splitting on single spaces. For "fire and ice" that gives 3 pieces,
            /// so the element is written as Words = 3.
            /// </summary>
            protected override void WriteInformation(XmlWriter writer, Scroll data) { writer.WriteElementString("Words", data.Text.Split(' ').Length.ToString()); }
        }

        /// <summary>
        /// Sits in front of the next loader in the chain. RequiresTransform returns true when a
        /// Title element appears anywhere in the document, and only then is the XSL at
        /// TransformLocation applied.
        /// </summary>
        public class UpgradeLoader : XslListLoader
        {
            private readonly string transform;
            public UpgradeLoader(ListLoader next, string transform) : base(next) { this.transform = transform; }
            protected override string TransformLocation { get { return transform; } }
            protected override bool RequiresTransform(XPathNavigator document) { return document.SelectSingleNode("//Title") != null; }
        }

        /// <summary>
        /// Runs when the test assembly loads, before any test, so
        /// ModelRoots&lt;Chronicle&gt;.Instance is ready by the time OpenChronicle reads it.
        /// </summary>
        [ModuleInitializer]
        internal static void RegisterModelRoots()
        {
            ModelRoots<Chronicle>.EnsureInstance();
        }

        /// <summary>
        /// Only the path is built here; the folder appears once something is written into it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            // A test that writes nothing leaves no folder, so the check avoids Directory.Delete
            // failing on a missing path.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// Replaces the whole Config on every call. Here text chooses between text and binary XML
        /// output, and every stream resolves to folder/name.data.
        /// </summary>
        private Chronicle OpenChronicle(bool text)
        {
            var chronicle = ModelRoots<Chronicle>.Instance;
            chronicle.Config = new ModelRootConfig { ExportText = text, StreamSource = new FileStreamSourceWithBase { BaseFilePath = folder, Extension = ".data" } };
            return chronicle;
        }

        /// <summary>
        /// Every call writes to and reads from the same "trip" stream, so a second RoundTrip
        /// overwrites the first. This is fine because each result is already held in memory.
        /// </summary>
        private static T RoundTrip<T>(Chronicle chronicle, T data)
        {
            chronicle.Serialize(chronicle.Config.ListLoader, "trip", true, data, null, null);
            return (T)Load(chronicle, "trip", typeof(T));
        }

        /// <summary>
        /// Reads in header mode and passes null where an existing target object would go, so the
        /// result is a newly built instance of type.
        /// </summary>
        private static object Load(Chronicle chronicle, string name, Type type)
        {
            return chronicle.Deserialize(chronicle.Config.ListLoader, name, true, SerializationMode.HandleHeader, null, null, type);
        }

        [Fact]
        public void AnObjectGraphGoesToXmlAndBack()
        {
            // Brom's Notes is never set.
            var hero = new Adventurer { Name = "Aria", Level = 3, Alignment = Alignment.Chaotic, Notes = new List<string> { "brave", "loud" }, Companion = new Adventurer { Name = "Brom", Level = 2 } };

            var back = RoundTrip(OpenChronicle(false), hero);

            Assert.Equal(("Aria", 3, Alignment.Chaotic), (back.Name, back.Level, back.Alignment));
            Assert.Equal(new[] { "brave", "loud" }, back.Notes);
            // An unset list is expected to come back as null, not as an empty list.
            Assert.Equal(("Brom", 2, null), (back.Companion.Name, back.Companion.Level, back.Companion.Notes));
        }

        [Fact]
        public void EveryBuiltInSerializerReadsBackWhatItWrote()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes 1.5 as "1,5". Switching to it checks that numbers are written and read
            // independently of the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var satchel = new Satchel
                {
                    Cursed = true, Weight = 1.5, Seal = new byte[] { 0, 7, 255 }, Coins = new[] { 3, 1 },
                    Potions = new Dictionary<string, int> { { "healing", 2 }, { "sleep", 1 } },
                    Key = new KeyValuePair<string, int>("iron", 1),
                    Gems = new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("ruby", 4), new KeyValuePair<string, int>("opal", 6) },
                    Trinket = 42,
                };

                var back = RoundTrip(OpenChronicle(true), satchel);

                Assert.Equal((true, 1.5), (back.Cursed, back.Weight));
                Assert.Equal(new byte[] { 0, 7, 255 }, back.Seal);
                Assert.Equal(new[] { 3, 1 }, back.Coins);
                Assert.Equal(satchel.Potions, back.Potions);
                Assert.Equal(satchel.Key, back.Key);
                Assert.Equal(satchel.Gems, back.Gems);
                Assert.Equal(42, back.Trinket);
            }
            finally
            {
                // Restored in finally so that a failing assertion cannot leave the thread's
                // culture changed for later tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AListReadIntoAnExistingObjectHoldsJustTheStoredItems()
        {
            var chronicle = OpenChronicle(true);
            chronicle.Serialize(chronicle.Config.ListLoader, "notes", true, new Adventurer { Notes = new List<string> { "brave", "loud" } }, null, null);
            // An empty list is stored, as opposed to a missing one.
            chronicle.Serialize(chronicle.Config.ListLoader, "none", true, new Adventurer { Notes = new List<string>() }, null, null);
            // The existing lists are longer than the stored ones. The test expects them to be
            // replaced: three items become two, and one item becomes none, with no merging or
            // appending.
            var hero = new Adventurer { Notes = new List<string> { "old", "stale", "extra" } };
            var other = new Adventurer { Notes = new List<string> { "old" } };

            chronicle.Deserialize(chronicle.Config.ListLoader, "notes", true, SerializationMode.HandleHeader, hero, null, typeof(Adventurer));
            chronicle.Deserialize(chronicle.Config.ListLoader, "none", true, SerializationMode.HandleHeader, other, null, typeof(Adventurer));

            Assert.Equal(new[] { "brave", "loud" }, hero.Notes);
            Assert.Empty(other.Notes);
        }

        [Fact]
        public void ANullValueOfAKnownTypeStillFindsItsSerializers()
        {
            // Single fails unless exactly one serializer comes back, so a null value of string
            // must resolve to the default primitive serializer alone.
            Assert.Same(DataSerializer.DefaultPrimitiveSerializer, DataSerializer.GetAdditionalSerializers(typeof(string), null).Single());
        }

        [Fact]
        public void XsiTypeNamesTheTypeWhenTheRegistryKnowsItAndItFits()
        {
            var chronicle = OpenChronicle(true);

            var known = RoundTrip(chronicle, new Adventurer { Companion = new Familiar { Name = "Hoot", Species = "owl" } });
            // Stray is not a known type, so the companion is expected back as a plain Adventurer
            // that still keeps its Name.
            var unknown = RoundTrip(chronicle, new Adventurer { Companion = new Stray { Name = "Rex" } });
            // Hand-written because Scroll is a known type but not an Adventurer; the mismatched
            // xsi:type should be ignored. The folder already exists thanks to the round trips
            // above.
            File.WriteAllText(Path.Combine(folder, "misfit.data"), "<Adventurer><Companion xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"Scroll\"><Name>Nib</Name></Companion></Adventurer>");
            var misfit = (Adventurer)Load(chronicle, "misfit", typeof(Adventurer));

            Assert.Equal(("Hoot", "owl"), (known.Companion.Name, ((Familiar)known.Companion).Species));
            Assert.Equal((typeof(Adventurer), "Rex"), (unknown.Companion.GetType(), unknown.Companion.Name));
            Assert.Equal((typeof(Adventurer), "Nib"), (misfit.Companion.GetType(), misfit.Companion.Name));
        }

        [Fact]
        public void TextAndBinaryXmlAreReadWhicheverFormatIsExpected()
        {
            var chronicle = OpenChronicle(true);
            chronicle.Serialize(chronicle.Config.ListLoader, "text", true, new Adventurer { Name = "Text" }, null, null);
            // ExportText only affects writing: "text" is stored as text XML, "binary" as binary
            // XML.
            chronicle.Config.ExportText = false;
            chronicle.Serialize(chronicle.Config.ListLoader, "binary", true, new Adventurer { Name = "Binary" }, null, null);
            // Truncated XML, used to check that an unreadable stream fails with an XmlException.
            File.WriteAllText(Path.Combine(folder, "torn.data"), "<Adventurer><Name>");

            Assert.StartsWith("<?xml", File.ReadAllText(Path.Combine(folder, "text.data")));
            // A text stream starts with the XML declaration, so a first byte other than '<' shows
            // the binary format was used.
            Assert.NotEqual((byte)'<', File.ReadAllBytes(Path.Combine(folder, "binary.data"))[0]);
            Assert.Equal("Text", ((Adventurer)Load(chronicle, "text", typeof(Adventurer))).Name);
            // ExportText is set back to true before loading the binary stream, which shows the
            // reader detects the format on its own instead of following the config.
            chronicle.Config.ExportText = true;
            Assert.Equal("Binary", ((Adventurer)Load(chronicle, "binary", typeof(Adventurer))).Name);
            Assert.ThrowsAny<XmlException>(() => Load(chronicle, "torn", typeof(Adventurer)));
        }

        [Fact]
        public void TheModeAndTheTypesSerializersChooseWhatIsWritten()
        {
            var chronicle = OpenChronicle(true);
            var scroll = new Scroll { Text = "fire and ice", Title = "Spells", Author = "anonymous" };

            // Only Title is stored here: Text is body-only, and ShouldSerializeAuthor drops the
            // "anonymous" Author.
            chronicle.Serialize(chronicle.Config.ListLoader, "header", true, scroll, null, null);
            scroll.Author = "Mira";
            // ExportAll writes every member plus ScrollInformation's output, in the order Words,
            // Text, Title, Author.
            new DataSerializerContext(chronicle, chronicle.Config.ListLoader, "export", false, SerializationMode.ExportAll).Serialize(scroll, null, null);
            // Body mode skips the header-only Title, so Title comes back null even though the
            // stream contains it.
            var back = (Scroll)chronicle.Deserialize(chronicle.Config.ListLoader, "export", false, SerializationMode.HandleBody, null, null, typeof(Scroll));

            Assert.Equal(new[] { "Title" }, ChildNames("header"));
            Assert.Equal(new[] { "Words", "Text", "Title", "Author" }, ChildNames("export"));
            Assert.Equal(("fire and ice", null, "Mira"), (back.Text, back.Title, back.Author));
        }

        /// <summary>
        /// Parses the stream file, takes its single root element and returns the names of that
        /// root's child elements in document order.
        /// </summary>
        private IEnumerable<string> ChildNames(string stream)
        {
            return new XPathDocument(Path.Combine(folder, stream + ".data")).CreateNavigator().SelectChildren(XPathNodeType.Element).Cast<XPathNavigator>().Single()
                .SelectChildren(XPathNodeType.Element).Cast<XPathNavigator>().Select(n => n.Name).ToArray();
        }

        [Fact]
        public void AnXslLoaderUpgradesAnOldListBeforeItIsRead()
        {
            var chronicle = OpenChronicle(false);
            // Created here because files are written directly, before any serialization would have
            // created the folder.
            Directory.CreateDirectory(folder);
            var xsl = Path.Combine(folder, "upgrade.xsl");
            // An identity copy of every node, plus a rule that rewrites each Title element into a
            // Name element with the same text.
            File.WriteAllText(xsl, "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">"
                + "<xsl:template match=\"@*|node()\"><xsl:copy><xsl:apply-templates select=\"@*|node()\"/></xsl:copy></xsl:template>"
                + "<xsl:template match=\"Title\"><Name><xsl:value-of select=\".\"/></Name></xsl:template></xsl:stylesheet>");
            // A list in the old format, using Title where Adventurer now has Name.
            File.WriteAllText(Path.Combine(folder, "party.data"), "<Array><Adventurer><Title>Aria</Title></Adventurer><Adventurer><Title>Brom</Title></Adventurer></Array>");
            // Wraps OriginalListLoader so the chain ends at the base loader and not at a loader
            // installed earlier.
            chronicle.Config.ListLoader = new UpgradeLoader(chronicle.Config.OriginalListLoader, xsl);

            // RequiresTransform finds //Title, so the XSL runs before the list is read and each
            // Title arrives as Name.
            var party = chronicle.Config.ListLoader.DeserializeList<Adventurer>(chronicle, chronicle.Config.ListLoader, "party", true, SerializationMode.HandleHeader);

            Assert.Equal(new[] { "Aria", "Brom" }, party.Select(a => a.Name));
        }
    }
}
