/*
 * Loader that runs documents from the next loader through an XSL transform when the subclass says
 * one is needed. The stylesheet is loaded from the subclass's location, relative to the folder
 * holding the assembly.
 */
using System.IO;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace AlviVik.XAMLUtilities
{
    public abstract class XslListLoader : ListLoader
    {
        public XslListLoader()
        { }
        public XslListLoader(ListLoader listLoader) : base(listLoader)
        { }

        protected internal override XPathNavigator LoadDocument(string name)
        {
            var docnav = base.LoadDocument(name);
            if (docnav != null && RequiresTransform(docnav))
            {
                var transform = new XslTransform();
                transform.Load(Path.Combine(XslResolver.OfficialBaseUri.ToString(), TransformLocation));
                // The transformed output is parsed again into a new XPath document.
                docnav = new XPathDocument(transform.Transform(docnav, null)).CreateNavigator();
            }
            return docnav;
        }

        protected abstract string TransformLocation { get; }

        protected abstract bool RequiresTransform(XPathNavigator document);

    }
}
