/*
 * Stream source that hands every Open call, with its name, official flag, mode and access, to a
 * settable inner source, and returns null when no inner source is set.
 */
using System.IO;

namespace AlviVik.XAMLUtilities
{
    public class BaseWrapperStreamSource : BaseStreamSource, IWrapperStreamSource, IStreamSource
    {
        public BaseWrapperStreamSource(IStreamSource baseStreamSource)
        {
            BaseStreamSource = baseStreamSource;
        }

        public IStreamSource BaseStreamSource { get; set; }

        public override Stream Open(string streamName, bool useOfficial, FileMode fileMode, FileAccess fileAccess)
        {
            return (BaseStreamSource != null) ? BaseStreamSource.Open(streamName, useOfficial, fileMode, fileAccess) : null;
        }
    }
}
