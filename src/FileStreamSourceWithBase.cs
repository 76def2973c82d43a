/*
 * Maps stream names to files under a base directory, optionally forcing an extension. GetFilePath
 * gets the directory from the overridable ResolveFilePath, creates it, and joins it with the name.
 * Open uses the real file when one exists; otherwise, for a name with a folder, it uses a part in
 * the pool's package for that folder.
 */
using System;
using System.IO;
using System.IO.Packaging;

namespace AlviVik.XAMLUtilities
{
    public class FileStreamSourceWithBase : BaseStreamSource
    {
        public string BaseFilePath { get; set; }

        public string Extension { get; set; }

        public virtual string GetFilePath(string streamName, bool useOfficial)
        {
            if (Extension != null)
            {
                // For example, "Spell/fire.xml" with Extension "dat" becomes "Spell/fire.dat".
                streamName = Path.ChangeExtension(streamName, Extension);
            }
            string directory = ResolveFilePath(streamName, useOfficial);

            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            return Path.Combine(directory, streamName);
        }

        public virtual string ResolveFilePath(string streamName, bool useOfficial)
        {
            return BaseFilePath;
        }

        public override System.IO.Stream Open(string streamName, bool useOfficial, System.IO.FileMode fileMode, System.IO.FileAccess fileAccess)
        {
            string filePath = GetFilePath(streamName, useOfficial);

            if (!File.Exists(filePath))
            {
                if (!string.IsNullOrEmpty(Path.GetDirectoryName(streamName)))
                {
                    var package = GetPackagePart(fileMode, filePath, Path.GetDirectoryName(filePath), fileAccess);
                    if (package == null)
                        return null;
                    return package.GetStream(fileMode);
                }
                else if (fileMode == FileMode.Open)
                {
                    return null;
                }
            }
            return File.Open(filePath, fileMode, fileAccess);
        }

        private static PackagePart GetPackagePart(FileMode fileMode, string filePath, string directoryName, FileAccess fileAccess)
        {
            Package package = PackagePool.GetPackage(PackagePool.GetPackagePath(directoryName), fileAccess);
            if (package == null)
                return null;
            Uri partUri = new Uri("/" + Path.GetFileName(filePath), UriKind.Relative);
            if (package.PartExists(partUri))
            {
                return package.GetPart(partUri);
            }
            else
            {
                // When only opening, a missing part gives null instead of being created; every
                // other mode creates an uncompressed part.
                if (fileMode == FileMode.Open)
                    return null;
                return package.CreatePart(partUri, "binary/data", System.IO.Packaging.CompressionOption.NotCompressed);
            }
        }
    }
}
