/*
 * Supplies a one-time value from an element's DataContext: either the context itself or one of its
 * properties read by reflection. When AncestorType is set, the element is the one found by
 * Utilities.FindAncestor. The result is not a binding, so later changes are not picked up.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace AlviVik.XAMLUtilities
{
  public class DataContextExtension : MarkupExtension
  {
    public DataContextExtension()
    {
    }

    public DataContextExtension(string propertyName)
    {
      PropertyName = propertyName;
    }

    public string PropertyName { get; set; }

    public Type AncestorType { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      IProvideValueTarget pvt = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
      FrameworkElement targetObject = pvt.TargetObject as FrameworkElement;
      if (AncestorType != null)
      {
        targetObject = Utilities.FindAncestor(AncestorType, targetObject) as FrameworkElement;
      }
      if (targetObject == null || targetObject.DataContext == null)
      {
        return null;
      }
      if (PropertyName == null)
      {
        return targetObject.DataContext;
      }
      // PropertyName must name a public instance property of the context's runtime type; otherwise
      // GetProperty returns null and this call throws.
      return targetObject.DataContext.GetType().GetProperty(PropertyName).GetValue(targetObject.DataContext, null);
    }
  }
}
