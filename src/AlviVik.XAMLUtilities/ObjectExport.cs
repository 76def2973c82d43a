using System.Reflection;
using System.Windows;
using System.Windows.Documents;

namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// Puts objects into documents, for printing and for the clipboard.
    /// </summary>
    public static class ObjectExport
    {
        private static string copyrightText;

        /// <summary>
        /// The small print under exported objects: unless set, the copyright of the application.
        /// </summary>
        public static string CopyrightText
        {
            get
            {
                if (copyrightText == null)
                {
                    var application = Assembly.GetEntryAssembly();
                    var copyright = application == null ? null : application.GetCustomAttribute<AssemblyCopyrightAttribute>();
                    copyrightText = copyright == null ? string.Empty : copyright.Copyright;
                }
                return copyrightText;
            }
            set { copyrightText = value; }
        }

        /// <summary>
        /// A document holding the summary of the object, then the copyright.
        /// </summary>
        public static FlowDocument GetExportDocument(ICreateSummary summary, SummaryOptions options)
        {
            var document = new FlowDocument(summary.GetSummaryBlock(options));
            document.Blocks.Add(new Paragraph(CopyrightText.ToRun()) { FontSize = 8 });
            return document;
        }

        /// <summary>
        /// Puts the object on the clipboard in the asked formats, all it has when none is asked: a summary or a text element
        /// as HTML and RTF, any other object as its name.
        /// </summary>
        public static void PrepareDataObject(object obj, double width, ObservableList<string> formats)
        {
            var summary = obj as ICreateSummary;
            var text = summary != null ? GetExportDocument(summary, new SummaryOptions(SummaryMode.Export)) : obj as DependencyObject;
            var all = new DataObject();
            if (text != null)
            {
                if (text is FlowDocument && width > 0)
                    ((FlowDocument)text).PageWidth = width;
                TextSerialization.SerializeForClipboard(text, all);
            }
            else
                all.SetText(obj.GetName());

            var data = new DataObject();
            foreach (var format in all.GetFormats(false))
            {
                if (formats == null || formats.Count == 0 || formats.Contains(format))
                    data.SetData(format, all.GetData(format, false), false);
            }
            Clipboard.SetDataObject(data, true);
        }
    }
}
