using System.Linq;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// Chained loader: each loader handles what it can and passes the rest to NextLoader. This base
    /// passes everything on.
    /// </summary>
    public abstract class ListLoader
    {
        public ListLoader()
        { }
        public ListLoader(ListLoader nextLoader)
        {
            NextLoader = nextLoader;
        }

        /// <summary>
        /// Reads the current session, so it is valid only inside ExecuteSerializationSession.
        /// </summary>
        protected ListLoader RootListLoader
        { get { return DataSerializer.CurrentContext.Owner.Config.ListLoader; } }

        protected ModelRoot Owner
        { get { return DataSerializer.CurrentContext.Owner; } }

        /// <summary>
        /// The source from which to load streams.
        /// </summary>
        private IStreamSource streamSource;
        /// <summary>
        /// The actual source from which to load streams.
        /// </summary>
        public IStreamSource StreamSource
        { get { return streamSource ?? NextLoader.StreamSource; } set { streamSource = value; } }

        /// <summary>
        /// The loader to fall back on.
        /// </summary>
        public ListLoader NextLoader { get; set; }

        /// <summary>
        /// Gets a list of objects of TElementType.
        /// </summary>
        /// <typeparam name="TElementType">The type of objects contained in the list.</typeparam>
        /// <param name="name">The name of the list stream.  This should be unique to all other streams this loader
        /// has access to.  If another list item requests the same list, this needs to generate the same string.</param>
        /// <returns>An array of loaded objects.</returns>
        public TElementType[] DeserializeList<TElementType>(ModelRoot owner, ListLoader listLoader, string name, bool useOfficial, SerializationMode mode)
        {
            TElementType[] retval = null;

            // Runs the load inside a new session so the protected members can read the owner,
            // loader and mode from the current context.
            DataSerializer.ExecuteSerializationSession(owner, listLoader, name, useOfficial, mode, () =>
            {
                retval = DeserializeList<TElementType>(name);
            });
            return retval;
        }

        protected internal virtual TElementType[] DeserializeList<TElementType>(string name)
        {
            // At the end of the chain null means that no loader could supply the list.
            return (NextLoader != null) ? NextLoader.DeserializeList<TElementType>(name) : null;
        }

        protected internal virtual XPathNavigator LoadDocument(string name)
        {
            return (NextLoader != null) ? NextLoader.LoadDocument(name) : null;
        }

        /// <summary>
        /// SimpleListLoader calls this hook on the root loader after loading; the default returns
        /// the list unchanged.
        /// </summary>
        protected internal virtual TElementType[] PostProcessList<TElementType>(TElementType[] list)
        {
            return list;
        }
    }
}
