/*
 * Creates FrameworkElementFactory objects for UniformGrid and StackPanel panels, for building
 * templates in code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AlviVik.XAMLUtilities
{
  public static class TemplateHelpers
  {
    public static FrameworkElementFactory Uniform(int? columns, int? rows)
    {
      FrameworkElementFactory factory = new FrameworkElementFactory(typeof(UniformGrid));
      // A null count leaves the property unset, so UniformGrid's own default applies; Uniform(3,
      // null) fixes three columns and lets the rows follow from the item count.
      if (columns != null)
      {
        factory.SetValue(UniformGrid.ColumnsProperty, columns.Value);
      }

      if (rows != null)
      {
        factory.SetValue(UniformGrid.RowsProperty, rows.Value);
      }
      return factory;
    }

    public static FrameworkElementFactory Stack(Orientation orientation)
    {
      FrameworkElementFactory factory = new FrameworkElementFactory(typeof(StackPanel));
      factory.SetValue(StackPanel.OrientationProperty, orientation);
      return factory;
    }
  }
}
