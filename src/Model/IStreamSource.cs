/*
 * Contract that opens a named stream with a file mode, an access mode and a useOfficial flag.
 */
using System.IO;

namespace AlviVik.XAMLUtilities
{
    public interface IStreamSource
    {
        Stream Open(string streamName, bool useOfficial, FileMode fileMode, FileAccess fileAccess);
    }
}
