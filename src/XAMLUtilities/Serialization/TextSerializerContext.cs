/*
 * Holds the shared output state for one text serialization. It has an HTML XDocument, whose BODY
 * element is filled through the Body XmlWriter, and an RTF document built through a stack of
 * insertion points. Serializers write HTML through Body and add RTF items at RtfInsertionPoint,
 * nesting with PushRtfGroup. FinalHtmlOutput closes Body, so it must be read only after all HTML
 * writing is finished. Both outputs are created in the constructor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Windows.Markup;
using System.Windows.Media;

namespace AlviVik.XAMLUtilities
{
    public class TextSerializerContext
    {
        public XDocument Document { get; set; }
        public XmlWriter Head { get; set; }
        public XmlWriter Body { get; private set; }

        public string FinalHtmlOutput
        {
            get
            {
                StringWriter htmlOutput = new StringWriter();
                // Closing flushes the writer into the BODY element; without it, buffered content
                // could be missing from the saved document. Afterwards Body no longer accepts
                // writes.
                Body.Close();
                Document.Save(htmlOutput, SaveOptions.None);
                return htmlOutput.ToString();
            }
        }

        public Stack<IRtfDestination> RtfInsertionStack { get; set; }

        public IRtfDestination RtfInsertionPoint
        {
            // The constructor pushes the document root, so this stays valid unless every entry has
            // been popped, in which case Peek throws InvalidOperationException.
            get { return RtfInsertionStack.Peek(); }
        }

        /// <summary>
        /// Adds a new group to the current destination and makes that group's contents the
        /// insertion point. Popping RtfInsertionStack afterwards returns to the enclosing
        /// destination.
        /// </summary>
        public void PushRtfGroup()
        {
            var insertionPoint = RtfInsertionPoint;
            var group = new RtfGroup();
            insertionPoint.Items.Add(group);
            RtfInsertionStack.Push(group.Contents);
        }

        public RtfDocument RtfDocument { get; set; }
        public StringWriter StyleWriter { get; set; }

        private Dictionary<Style, string> styleReferences = new Dictionary<Style, string>();

        /// <summary>
        /// A stack, so nested elements can push their background brush and restore the outer one
        /// when they pop it.
        /// </summary>
        public Stack<Brush> BackgroundColor { get; set; }

        public TextSerializerContext()
        {
            StyleWriter = new StringWriter();
            BackgroundColor = new Stack<Brush>();

            InitializeHtml();
            InitializeRtf();
        }

        private void InitializeRtf()
        {
            RtfDocument = new RtfDocument();
            RtfInsertionStack = new Stack<IRtfDestination>();
            RtfInsertionStack.Push(RtfDocument.Contents);
        }

        private void InitializeHtml()
        {
            XElement body = new XElement("BODY");
            Document = new XDocument(new XElement("HTML", body));
            // The writer appends into the BODY element already held by Document, so Document's
            // output includes whatever Body writes.
            Body = body.CreateWriter();
        }

        public string GetStyleReference(Style style)
        {
            return null;
        }

        private object ResolveRealValue(object value)
        {
            var markupExtension = value as MarkupExtension;
            if (markupExtension != null)
                return markupExtension.ProvideValue(null);

            return value;
        }
    }
}
