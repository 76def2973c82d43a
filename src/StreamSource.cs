/*
 * Extension methods that open a stream source's streams as XML, for reading into an XPath document
 * or for writing, in either indented text or binary XML form.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public static class StreamSource
    {
        public static XPathNavigator OpenReadXml(this IStreamSource streamSource, string streamName, bool useOfficial, bool useText)
        {
            var stream = streamSource.Open(streamName, useOfficial, FileMode.Open, FileAccess.Read);
            if (stream == null)
                return null;
            return stream.OpenReadXml(useText);
        }

        public static XPathNavigator OpenReadXml(this Stream stream, bool useText)
        {
            return ReadXmlDocument(stream, useText, true);
        }

        private static XPathNavigator ReadXmlDocument(Stream stream, bool useText, bool tryOtherFormat)
        {
            if (stream == null)
                return null;
            XmlReader reader = useText ? XmlDictionaryReader.CreateTextReader(stream, XmlDictionaryReaderQuotas.Max)
                : XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max);
            try
            {
                return new XPathDocument(reader).CreateNavigator();
            }
            catch
            {
                // If parsing fails and the stream can seek, it is rewound and read once more in
                // the other format, so a file in either format loads whatever the flag says. A
                // failure on that second try is rethrown.
                if (tryOtherFormat && stream.CanSeek)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    return ReadXmlDocument(stream, !useText, false);
                }
                throw;
            }
            finally
            {
                reader.Close();
                stream.Close();
            }
        }

        public static XmlWriter OpenWriteXml(this IStreamSource streamSource, string streamName, bool useOfficial, bool useText)
        {
            var writerStream = streamSource.Open(streamName, useOfficial, FileMode.Create, FileAccess.ReadWrite);
            return writerStream.OpenWriteXml(useText);
        }

        public static XmlWriter OpenWriteXml(this Stream stream, bool useText)
        {
            // The text writer closes the stream when it is closed, and the binary writer's last
            // argument gives it ownership of the stream as well.
            return useText ? XmlWriter.Create(stream, new XmlWriterSettings() { CloseOutput = true, Indent = true })
                : XmlDictionaryWriter.CreateBinaryWriter(stream, null, null, true);
        }
    }
}
