/*
 * Serves RTF text read from a file. Rtf reads the file again on every access, and FileName is
 * marked as affecting Rtf.
 */
using System.IO;
using AlviVik.TDMCore;

namespace AlviVik.XAMLUtilities
{
  public class FileRtfView: RtfView
  {
    private string fileName;
    [DependentProperty("Rtf")]
    public string FileName
    {
      get
      {
        return fileName;
      }
      set
      {
        this.UpdatePropertyValue(ref fileName, value);
      }
    }
    public override string Rtf
    {
      get
      {
        return File.ReadAllText(FileName);
      }
    }
  }
}
