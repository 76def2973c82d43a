/*
 * Wraps a string for display together with alignment, weight and size settings, each changed
 * through UpdatePropertyValue.
 */
using System;
using System.Windows;
using AlviVik.TDMCore;

namespace AlviVik.XAMLUtilities
{
  public class StringView: ViewModelBase<String>
  {
    public StringView()
    {}
    public StringView(String model)
      : base(model)
    {}

    /// <summary>
    /// Alignment starts as TextAlignment.Left, the zero value, weight starts as Normal and size
    /// starts at 12.
    /// </summary>
    private TextAlignment alignment;
    public TextAlignment Alignment
    {
      get
      {
        return alignment;
      }
      set
      {
        this.UpdatePropertyValue(ref alignment, value);
      }
    }
    private FontWeight fontWeight = FontWeights.Normal;
    public FontWeight FontWeight
    {
      get
      {
        return fontWeight;
      }
      set
      {
        this.UpdatePropertyValue(ref fontWeight, value);
      }
    }
    /// <summary>
    /// Size is a plain Double, and no range is enforced here.
    /// </summary>
    private Double fontSize = 12.0;
    public Double FontSize
    {
      get
      {
        return fontSize;
      }
      set
      {
        this.UpdatePropertyValue(ref fontSize, value);
      }
    }
  }
}
