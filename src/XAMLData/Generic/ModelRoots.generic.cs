/*
 * Registry of model root instances keyed by type, with helpers that act on every registered root
 * and copy data files into a named backup folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AlviVik.XAMLUtilities
{
  public static class ModelRoots
  {
    internal static Dictionary<Type, ModelRoot> modelRoots = new Dictionary<Type,ModelRoot>();

    public static ModelRoot GetModelRoot(Type type)
    {
      ModelRoot modelRoot;

      if(!modelRoots.TryGetValue(type, out modelRoot))
      {
        // On a miss, reading ModelRoots<type>.Instance runs that generic class's static
        // constructor, which creates the root and adds it to this dictionary.
        var prop = typeof(ModelRoots<>).MakeGenericType(type).GetProperty("Instance", BindingFlags.Static | BindingFlags.Public);
        return (ModelRoot)prop.GetValue(null, null);
      }
      return modelRoot;
    }

    public static IEnumerable<ModelRoot> GetAllModelRoots()
    {
      return modelRoots.Values;
    }

    public static IEnumerable<Type> GetAllKnownTypes()
    {
      return modelRoots.Values.SelectMany(m => m.GetKnownTypes());
    }

    public static void FlushAllData()
    {
      foreach (var modelRoot in GetAllModelRoots())
      {
        modelRoot.FlushData();
      }
    }

    public static void EnsureBackup(this ModelRootConfig config, string name)
    {
      var backupBaseFilePath = System.IO.Path.Combine(config.OriginalStreamSource.CustomStoreRoot, name);

      // A backup is made once per name: if the folder already exists nothing is copied, and
      // nothing happens when the data folder is absent. Only top-level files are copied.
      if (!System.IO.Directory.Exists(backupBaseFilePath))
      {
        if (System.IO.Directory.Exists(config.OriginalStreamSource.CustomDataRoot))
        {
          System.IO.Directory.CreateDirectory(backupBaseFilePath);
          foreach (var file in System.IO.Directory.GetFiles(config.OriginalStreamSource.CustomDataRoot))
          {
            System.IO.File.Copy(file, System.IO.Path.Combine(backupBaseFilePath, System.IO.Path.GetFileName(file)));
          }
        }
      }
    }
  }
}
