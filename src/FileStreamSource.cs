/*
 * Opens the stream name directly as a file path and ignores the official flag.
 */
using System.IO;

namespace AlviVik.XAMLUtilities
{
    public class FileStreamSource : BaseStreamSource
    {
        public override Stream Open(string streamName, bool useOfficial, FileMode fileMode, FileAccess fileAccess)
        {
            return File.Open(streamName, fileMode, fileAccess);
        }
    }
}
