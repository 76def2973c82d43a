/*
 * Caches open System.IO.Packaging packages by full path, so repeated requests share one Package. A
 * request for write access on a read-only cached package closes it and reopens it. FlushAll closes
 * and drops every writable package, which writes out their changes, while read-only packages stay
 * cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;

namespace AlviVik.XAMLUtilities
{
  public static class PackagePool
  {
    static Dictionary<string, Package> packages =
        new Dictionary<string, Package>();

    public static readonly string PackageExtension = ".package";

    public static string GetPackagePath(string name)
    {
      return Path.ChangeExtension(name, PackageExtension);
    }

    public static bool PathIsPackage(string name)
    {
      // Compares case-insensitively, so "x.PACKAGE" counts as a package path.
      return Path.GetExtension(name).Equals(PackageExtension, StringComparison.InvariantCultureIgnoreCase);
    }

    public static Package GetPackage(string name, FileAccess fileAccess)
    {
      // Normalizing to the full path lets relative and absolute names for one file share an entry.
      name = Path.GetFullPath(name);
      Package package;
      // A cached writable package is returned even for a read request.
      if (!packages.TryGetValue(name, out package)
        || (fileAccess != FileAccess.Read
        && package.FileOpenAccess == FileAccess.Read))
      {
        if (package != null)
        {
          package.Close();
        }
        return OpenPackage(name, fileAccess);
      }
      return package;
    }

    private static Package OpenPackage(string name, FileAccess fileAccess)
    {
      FileMode mode = FileMode.OpenOrCreate;
      if (fileAccess == FileAccess.Read)
      {
        mode = FileMode.Open;
        // Read access needs an existing file and returns null without caching when it is missing;
        // other access modes create the file.
        if (!File.Exists(name))
        {
          return null;
        }
      }
      Package package = Package.Open(name, mode, fileAccess);
      packages[name] = package;
      return package;
    }

    public static void FlushAll()
    {
      // Iterates a copy of the keys because removing entries while enumerating the dictionary
      // throws.
      foreach (string name in new List<string>(packages.Keys))
      {
        if (packages[name].FileOpenAccess != FileAccess.Read)
        {
          packages[name].Close();
          packages.Remove(name);
        }
      }
    }
  }
}
