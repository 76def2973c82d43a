/*
 * Abstract base for stream sources: each subclass decides how a named stream is opened for a given
 * mode and access.
 */
using System.IO;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
    public abstract class BaseStreamSource : IStreamSource
    {
        public abstract Stream Open(string streamName, bool useOfficial, FileMode fileMode, FileAccess fileAccess);
    }
}
