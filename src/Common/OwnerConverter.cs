/*
 * Wraps a bound value in an OwnerWrapper paired with its owner of OwnerType, found through
 * OwnershipHelpers.GetOwner. A value that isn't an IOwnedObject yields a wrapper with both fields
 * null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace AlviVik.XAMLUtilities
{
  public class OwnerConverter : IValueConverter
  {
    public OwnerConverter(Type ownerType)
    {
      OwnerType = ownerType;
    }

    public Type OwnerType { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      IOwnedObject owned = value as IOwnedObject;
      object owner = null;
      if (owned != null)
      {
        owner = OwnershipHelpers.GetOwner(owned, OwnerType);
      }
      return new OwnerWrapper()
      {
        Owner = owner,
        Value = owned,
      };
    }

    /// <summary>
    /// One-way only: nothing is converted back.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return null;
    }
  }
}
