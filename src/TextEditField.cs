/*
 * Edits a text model property through ValueEditField, showing a null value as an empty string and
 * storing a TextWrapping setting for the view.
 */
using System.ComponentModel;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
  public class TextEditField : ValueEditField
  {
    public TextEditField(INotifyPropertyChanged model, string propertyName)
        : base(model, propertyName)
    {
      TargetNullValue = string.Empty;
    }

    private TextWrapping textWrapping;
    public TextWrapping TextWrapping
    {
      get { return textWrapping; }
      set { this.UpdatePropertyValue<TextEditField, TextWrapping>("TextWrapping", ref textWrapping, value); }
    }
  }
}
