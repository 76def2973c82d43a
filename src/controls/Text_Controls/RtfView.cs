/*
 * Base for RTF sources: subclasses supply the text, and Stream exposes it as trimmed UTF-8 bytes,
 * or null when there is no text.
 */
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
        string rtf = Rtf;
        return rtf == null ? null : new MemoryStream(Encoding.UTF8.GetBytes(rtf.Trim()));
      }
    }
  }
}
