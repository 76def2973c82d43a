/*
 * Holds the settings of a model root, including how its data is loaded, with loaders and stream
 * sources created lazily on first read.
 */
using System.Collections.Generic;

namespace AlviVik.XAMLUtilities
{
  public class ModelRootConfig
  {
    public ModelRootConfig()
    {
      // Initial data is loaded unless a caller turns this off.
      LoadInitialData = true;
    }


    public object ModelRootOwner
    {
      get;
      set;
    }

    public bool? ExportText
    {
      get;
      set;
    }

    public bool ShouldExportText(bool useOfficial)
    {
      // A null ExportText counts as false.
      return ExportText.GetValueOrDefault();
    }

    public bool TreatAllAsOfficial
    {
      get;
      set;
    }

    ListLoader originalListLoader;
    ListLoader listLoader;
    ListLoader importExportListLoader;
    DataStoreFileStreamSource originalStreamSource;

    public bool LoadInitialData
    {
      get;
      set;
    }

    public ListLoader OriginalListLoader
    {
      get
      {
        // Created on first read with OriginalStreamSource; a loader assigned earlier is kept.
        if (originalListLoader == null)
        {
          OriginalListLoader = new SimpleListLoader { StreamSource = OriginalStreamSource };
        }
        return originalListLoader;
      }
      set
      {
        originalListLoader = value;
      }
    }

    public ListLoader ListLoader
    {
      get
      {
        if (listLoader == null)
        {
          // By default the working loader is the same instance as the original one.
          ListLoader = OriginalListLoader;
        }
        return listLoader;
      }
      set
      {
        listLoader = value;
      }
    }

    public ListLoader ImportExportListLoader
    {
      get
      {
        if (importExportListLoader == null)
        {
          // Import and export read through a plain file stream source rather than the data store
          // source.
          ImportExportListLoader = new SimpleListLoader { StreamSource = new FileStreamSource() };
        }
        return importExportListLoader;
      }
      set
      {
        importExportListLoader = value;
      }
    }

    public DataStoreFileStreamSource OriginalStreamSource
    {
      get
      {
        if (originalStreamSource == null)
        {
          originalStreamSource = new DataStoreFileStreamSource { BaseFilePath = "Data", Extension = ".data" };
        }
        return originalStreamSource;
      }
    }


    /// <summary>
    /// Both forward to the lazily created objects, so reading either one creates them. After
    /// StreamSource is replaced, DataRoot no longer affects where the original loader reads.
    /// </summary>
    public IStreamSource StreamSource { get { return OriginalListLoader.StreamSource; } set { OriginalListLoader.StreamSource = value; } }
    public string DataRoot { get { return OriginalStreamSource.BaseFilePath; } set { OriginalStreamSource.BaseFilePath = value; } }
  }
}
