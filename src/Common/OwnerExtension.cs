/*
 * A Binding for XAML whose converter wraps each bound value together with its owner of the given
 * type.
 */
using System;
using System.Windows.Data;

namespace AlviVik.XAMLUtilities
{
  public class OwnerExtension : Binding
  {
    public OwnerExtension(Type ownerType)
    {
      Converter = new OwnerConverter(ownerType);
    }

    public OwnerExtension(Type ownerType, string path)
      : base(path)
    {
      Converter = new OwnerConverter(ownerType);
    }
  }
}
