/*
 * Converts WPF flow content to HTML and RTF by sending each DependencyObject to the serializer
 * registered for its type. The result goes into a shared TextSerializerContext.
 * SerializeForClipboard runs one serialization and places three formats on the DataObject: HTML
 * with its clipboard header, the built RTF document, and plain text taken from the content range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace AlviVik.XAMLUtilities
{
    public static class TextSerialization
    {
        /// <summary>
        /// Kept as an ordered list because lookup takes the first entry whose type matches, base
        /// types included.
        /// </summary>
        private static List<KeyValuePair<DependencyObjectType, ITextSerializer>> registeredSerializers = new List<KeyValuePair<DependencyObjectType, ITextSerializer>>();
        /// <summary>
        /// Used for any object no registered entry matches.
        /// </summary>
        private static ITextSerializer defaultSerializer = new ContentElementSerializer<FrameworkContentElement>();

        public static void Serialize(DependencyObject obj, TextSerializerContext context)
        {
            var serializer = GetSerializer(obj, context);
            serializer.Serialize(obj, context);
        }

        public static TextSerializerContext Serialize(DependencyObject obj)
        {
            var context = new TextSerializerContext();
            Serialize(obj, context);
            return context;
        }

        public static void SerializeForClipboard(DependencyObject obj, DataObject data)
        {
            var context = Serialize(obj);
            var finalHtmlOutput = context.FinalHtmlOutput;
            // Each offset is padded to eight digits, so the header's length does not depend on the
            // values. Formatting it with zeros measures that length: 145 characters, which are
            // ASCII, so also 145 bytes.
            var header = "Version:1.0\r\nStartHTML:{0:00000000}\r\nEndHTML:{1:00000000}\r\nStartFragment:{0:00000000}\r\nEndFragment:{1:00000000}\r\nStartSelection:{0:00000000}\r\nEndSelection:{1:00000000}\r\n";
            var start = string.Format(header, 0, 0).Length;
            // HTML starts right after the header; fragment and selection both cover all of it. The
            // end is counted in UTF-8 bytes, so a 200-byte body gives EndHTML 345.
            var clipboardOutput = string.Format(header, start, start + Encoding.UTF8.GetByteCount(finalHtmlOutput)) + finalHtmlOutput;
            data.SetText(clipboardOutput, TextDataFormat.Html);
            data.SetText(context.RtfDocument.ToString(), TextDataFormat.Rtf);
            var document = obj as FlowDocument;
            // Anything that is not a FlowDocument is cast to TextElement, so another
            // DependencyObject throws InvalidCastException here.
            var text = document != null ? new TextRange(document.ContentStart, document.ContentEnd) : new TextRange(((TextElement)obj).ContentStart, ((TextElement)obj).ContentEnd);
            data.SetText(text.Text, TextDataFormat.Text);
        }

        static TextSerialization()
        {
            // Bold and Hyperlink derive from Span, so they must be registered before Span or
            // Span's serializer would catch them first.
            RegisterSerializer(typeof(FlowDocument), new FlowDocumentTextSerializer());
            RegisterSerializer(typeof(Section), new SectionTextSerializer());
            RegisterSerializer(typeof(Paragraph), new ParagraphTextSerializer());
            RegisterSerializer(typeof(Hyperlink), new HyperlinkTextSerializer());
            RegisterSerializer(typeof(Bold), new BoldTextSerializer());
            RegisterSerializer(typeof(Span), new SpanTextSerializer());
            RegisterSerializer(typeof(Run), new RunTextSerializer());
            RegisterSerializer(typeof(LineBreak), new LineBreakTextSerializer());
            RegisterSerializer(typeof(Table), new TableTextSerializer());
            RegisterSerializer(typeof(TableRowGroup), new TableRowGroupTextSerializer());
            RegisterSerializer(typeof(TableRow), new TableRowTextSerializer());
            RegisterSerializer(typeof(TableCell), new TableCellTextSerializer());
        }

        public static void RegisterSerializer(Type type, ITextSerializer serializer)
        {
            // Because entries are appended and the first match wins, a serializer registered later
            // cannot override a built-in entry for the same type.
            registeredSerializers.Add(new KeyValuePair<DependencyObjectType, ITextSerializer>(DependencyObjectType.FromSystemType(type), serializer));
        }

        private static ITextSerializer GetSerializer(DependencyObject obj, TextSerializerContext context)
        {
            // For an object whose type, or a base type, is registered more than once, the earliest
            // entry is used.
            return registeredSerializers.FirstOrDefault(p => p.Key.IsInstanceOfType(obj)).Value ?? defaultSerializer;
        }
    }
}
