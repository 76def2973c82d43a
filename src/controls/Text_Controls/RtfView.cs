using System;
using System.IO;
using System.Text;
using AlviVik.TDMCore;

namespace AlviVik.XAMLUtilities
{
  public abstract class RtfView: BaseOwnedObject
  {
    public abstract string Rtf
    {
      get;
    }

    public Stream Stream
    {
      get
      {
        return new MemoryStream(Encoding.UTF8.GetBytes(Rtf.Trim()));
      }
    }
  }
}
