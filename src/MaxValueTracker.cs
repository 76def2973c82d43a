/*
 * Tracks the largest value of one dependency property across all elements that share a tracker,
 * and feeds that maximum back to them. Attaching a tracker subscribes to MonitorProperty changes
 * on the element and binds the element's BindingProperty to the tracker's MaxValue. It also reads
 * the element's current value once. ValueChanged only ever raises MaxValue, so every element
 * sharing a tracker receives the same running maximum.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace AlviVik.XAMLUtilities
{
  public class MaxValueTracker : DependencyObject
  {
    public static readonly DependencyProperty MaxValueProperty =
        DependencyProperty.Register("MaxValue", typeof(double), typeof(MaxValueTracker),
            new PropertyMetadata(0.0));

    public double MaxValue
    {
      get { return (double)GetValue(MaxValueProperty); }
      set { SetValue(MaxValueProperty, value); }
    }

    /// <summary>
    /// MonitorProperty and BindingProperty are read when the tracker is attached, so both must be
    /// set before it is assigned to an element.
    /// </summary>
    public static readonly DependencyProperty MonitorPropertyProperty =
        DependencyProperty.Register("MonitorProperty", typeof(DependencyProperty), typeof(MaxValueTracker),
            new PropertyMetadata(null));

    public DependencyProperty MonitorProperty
    {
      get { return (DependencyProperty)GetValue(MonitorPropertyProperty); }
      set { SetValue(MonitorPropertyProperty, value); }
    }

    public static readonly DependencyProperty BindingPropertyProperty =
        DependencyProperty.Register("BindingProperty", typeof(DependencyProperty), typeof(MaxValueTracker),
            new UIPropertyMetadata(null));

    public DependencyProperty BindingProperty
    {
      get { return (DependencyProperty)GetValue(BindingPropertyProperty); }
      set { SetValue(BindingPropertyProperty, value); }
    }

    public static readonly DependencyProperty MaxValueTrackerProperty =
        DependencyProperty.RegisterAttached("MaxValueTracker", typeof(MaxValueTracker), typeof(MaxValueTracker),
            new UIPropertyMetadata(null, MaxValueTrackerChanged));

    public static MaxValueTracker GetMaxValueTracker(DependencyObject obj)
    {
      return (MaxValueTracker)obj.GetValue(MaxValueTrackerProperty);
    }

    public static void SetMaxValueTracker(DependencyObject obj, MaxValueTracker value)
    {
      obj.SetValue(MaxValueTrackerProperty, value);
    }

    private static void MaxValueTrackerChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      MaxValueTracker oldTracker = e.OldValue as MaxValueTracker;
      MaxValueTracker newTracker = e.NewValue as MaxValueTracker;
      // The element must be a FrameworkElement, as SetBinding and the descriptor lookup use it
      // directly.
      FrameworkElement element = sender as FrameworkElement;

      if (newTracker != null)
      {
        DependencyPropertyDescriptor descriptor =
          DependencyPropertyDescriptor.FromProperty(newTracker.MonitorProperty, element.DependencyObjectType.SystemType);
        // Changes arrive through the property descriptor rather than property metadata, so any
        // property can be monitored without touching its owner type.
        descriptor.AddValueChanged(element, ValueChanged);

        element.SetBinding(newTracker.BindingProperty, new Binding("MaxValue") { Source = newTracker });
        // Seeds MaxValue with the element's current value, since no change event fires for a value
        // already present.
        ValueChanged(element, EventArgs.Empty);
      }
      if (oldTracker != null)
      {
        DependencyPropertyDescriptor descriptor =
          DependencyPropertyDescriptor.FromProperty(oldTracker.MonitorProperty, element.DependencyObjectType.SystemType);
        descriptor.RemoveValueChanged(element, ValueChanged);
      }
    }

    private static void ValueChanged(object sender, EventArgs e)
    {
      DependencyObject target = sender as DependencyObject;
      MaxValueTracker tracker = GetMaxValueTracker(target);
      double value = Convert.ToDouble(target.GetValue(tracker.MonitorProperty));
      if (value != 0)
      {
        tracker.MaxValue = Math.Max(tracker.MaxValue, value);
      }
    }
  }
}
