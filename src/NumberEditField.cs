/*
 * Edits a numeric model property through ValueEditField. Values shown in the view are clamped
 * doubles. Values written back are converted to the model property's own type, with Nullable<T>
 * unwrapped. NumberEditField without a type argument uses int.
 */
using System;
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
  public class NumberEditField<TValueType> : ValueEditField
    where TValueType : struct
  {
    public NumberEditField(INotifyPropertyChanged model, string propertyName)
      : base(model, propertyName)
    {
    }

    private double tickFrequency = 1.0;
    public double TickFrequency
    {
      get { return tickFrequency; }
      set { this.UpdatePropertyValue<NumberEditField<TValueType>, double>("TickFrequency", ref tickFrequency, value); }
    }

    /// <summary>
    /// The default range is that of int, held as double.
    /// </summary>
    private double minimumValue = int.MinValue;
    public double MinimumValue
    {
      get { return minimumValue; }
      set { this.UpdatePropertyValue<NumberEditField<TValueType>, double>("MinimumValue", ref minimumValue, value); }
    }

    private double maximumValue = int.MaxValue;
    public double MaximumValue
    {
      get { return maximumValue; }
      set { this.UpdatePropertyValue<NumberEditField<TValueType>, double>("MaximumValue", ref maximumValue, value); }
    }

    private Type propertyType;

    public override void OnPropertyChanged(string propertyName)
    {
      base.OnPropertyChanged(propertyName);

      // Recomputed on every property change; an int? property yields int, and with no Property the
      // type argument is used.
      if (Property != null)
      {
        propertyType = Property.PropertyType;
        if (propertyType.IsGenericType
            && propertyType.GetGenericTypeDefinition() == typeof(System.Nullable<>))
        {
          propertyType = propertyType.GetGenericArguments()[0];
        }
      }
      else
      {
        propertyType = typeof(TValueType);
      }
    }

    protected override object ViewToModel(object value)
    {
      // Converts without clamping; Convert.ChangeType to int rounds halves to even, so 2.5 becomes
      // 2.
      return Convert.ChangeType(value, propertyType, null);
    }

    protected override object ModelToView(object value)
    {
      double baseValue = Convert.ToDouble(value);
      // Clamps into the range, so with a maximum of 100 a model value of 150 shows as 100; a null
      // model value becomes 0 before clamping.
      return Math.Max(MinimumValue, Math.Min(baseValue, MaximumValue));
    }
  }

  public class NumberEditField : NumberEditField<int>
  {
    public NumberEditField(INotifyPropertyChanged model, string propertyName)
      : base(model, propertyName)
    {
    }
  }
}
