/*
 * Puts files either in the base path, for official data, or in that same relative path under an
 * AdventureTools folder in the user's application-data directory, for custom data. The folder is
 * created when it is first needed.
 */
using System;
using System.IO;

namespace AlviVik.XAMLUtilities
{
    public class DataStoreFileStreamSource : FileStreamSourceWithBase
    {
        public string OfficialDataRoot
        { get { return BaseFilePath; } }

        public string CustomStoreRoot
        {
            get
            {
                var newPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AdventureTools");
                if (!Directory.Exists(newPath))
                    Directory.CreateDirectory(newPath);
                return newPath;
            }
        }

        public string CustomDataRoot
        { get { return Path.Combine(CustomStoreRoot, BaseFilePath); } }

        public override string ResolveFilePath(string fileName, bool useOfficial)
        {
            // Only the flag chooses the directory; the file name plays no part.
            return !useOfficial ? CustomDataRoot : OfficialDataRoot;
        }
    }
}
