using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace AlviVik.XAMLUtilities
{
    public static class TextSerialization
    {
        private static List<KeyValuePair<DependencyObjectType, ITextSerializer>> registeredSerializers = new List<KeyValuePair<DependencyObjectType, ITextSerializer>>();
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
            var clipboardOutput = string.Format("Version:1.0\r\nStartHTML:{0:00000000}\r\nEndHTML:{1:00000000}\r\nStartFragment:{0:00000000}\r\nEndFragment:{1:00000000}\r\nStartSelection:{0:00000000}\r\nEndSelection:{1:00000000}\r\n{2}", 0, finalHtmlOutput.Length, finalHtmlOutput);
            data.SetText(clipboardOutput, TextDataFormat.Html);
            data.SetText(context.RtfDocument.ToString(), TextDataFormat.Rtf);
            data.SetText(context.RtfDocument.ToString(), TextDataFormat.Text);
        }

        static TextSerialization()
        {
            RegisterSerializer(typeof(FlowDocument), new FlowDocumentTextSerializer());
            RegisterSerializer(typeof(Section), new SectionTextSerializer());
            RegisterSerializer(typeof(Paragraph), new ParagraphTextSerializer());
            RegisterSerializer(typeof(Hyperlink), new HyperlinkTextSerializer());
            RegisterSerializer(typeof(Bold), new BoldTextSerializer());
            RegisterSerializer(typeof(Span), new SpanTextSerializer());
            RegisterSerializer(typeof(Run), new RunTextSerializer());
            RegisterSerializer(typeof(Table), new TableTextSerializer());
            RegisterSerializer(typeof(TableRowGroup), new TableRowGroupTextSerializer());
            RegisterSerializer(typeof(TableRow), new TableRowTextSerializer());
            RegisterSerializer(typeof(TableCell), new TableCellTextSerializer());
        }

        public static void RegisterSerializer(Type type, ITextSerializer serializer)
        {
            registeredSerializers.Add(new KeyValuePair<DependencyObjectType, ITextSerializer>(DependencyObjectType.FromSystemType(type), serializer));
        }

        private static ITextSerializer GetSerializer(DependencyObject obj, TextSerializerContext context)
        {
            return registeredSerializers.FirstOrDefault(p => p.Key.IsInstanceOfType(obj)).Value ?? defaultSerializer;
        }
    }
}
