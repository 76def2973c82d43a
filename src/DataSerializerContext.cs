/*
 * Holds the settings of one serialization pass: the owning model root, the list loader whose
 * stream source opens streams, a base stream name that relative names go under, the official flag
 * and the mode flags. Streams are opened through the loader's stream source using the combined
 * name. Clone copies every setting, including the text override and the current indexable, so a
 * nested session can change its copy without touching the outer one. Disposing flushes the package
 * pool.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public class DataSerializerContext : IDisposable, ICloneable
    {
        public ModelRoot Owner { get; set; }

        public ListLoader ListLoader { get; set; }

        public string StreamName { get; set; }

        public bool UseOfficial { get; set; }

        /// <summary>
        /// Null means no explicit choice, so UseText falls back to the owner's configuration for
        /// the current official flag.
        /// </summary>
        private bool? useText;

        public bool UseText
        { get { return (useText != null) ? (bool)useText : Owner.Config.ShouldExportText(UseOfficial); } set { useText = value; } }

        public SerializationMode Mode { get; set; }

        public IIndexable CurrentIndexable { get; set; }

        public DataSerializerContext(ModelRoot owner, ListLoader listLoader, string streamName, bool useOfficial, SerializationMode mode)
            : this(listLoader, streamName, useOfficial, mode)
        {
            Owner = owner;
        }
        private DataSerializerContext(ListLoader listLoader, string streamName, bool useOfficial, SerializationMode mode)
        {
            ListLoader = listLoader;
            StreamName = streamName;
            UseOfficial = useOfficial;
            Mode = mode;
        }

        public bool IsModeActive(SerializationMode mode)
        {
            // Mode is a set of flags, and the test is true when the two share any bit.
            return (Mode & mode) != 0;
        }

        public Stream OpenRead(string streamName)
        {
            return ListLoader.StreamSource.Open(BuildFullStreamName(streamName), UseOfficial, FileMode.Open, FileAccess.Read);
        }

        public XPathNavigator OpenReadXml(string streamName)
        {
            return ListLoader.LoadDocument(BuildFullStreamName(streamName));
        }

        private string BuildFullStreamName(string streamName)
        {
            // A null name opens the base stream itself; otherwise, for example, base "Spell" and
            // "fire" give a path to "fire" inside "Spell".
            return (streamName != null) ? Path.Combine(StreamName, streamName) : StreamName;
        }

        public Stream OpenWrite(string streamName)
        {
            return ListLoader.StreamSource.Open(BuildFullStreamName(streamName), UseOfficial, FileMode.Create, FileAccess.ReadWrite);
        }

        public void Dispose()
        {
            PackagePool.FlushAll();
        }

        public DataSerializerContext Clone()
        {
            return new DataSerializerContext(Owner, ListLoader, StreamName, UseOfficial, Mode) { useText = useText, CurrentIndexable = CurrentIndexable };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
