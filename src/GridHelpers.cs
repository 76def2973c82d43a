/*
 * Builds GridView columns with a fluent chain. BasicColumn creates the column and its binding, and
 * each extension method returns the same column, as in
 * BasicColumn("Gold").Format(NumberFormat.CommasFormat).RightAlign(). Sort settings and cell
 * styles are stored through SortableListViewResources rather than on the column itself.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AlviVik.XAMLUtilities
{
  public static class GridHelpers
  {
    public static GridViewColumn BasicColumn(string header)
    {
      // The header doubles as the binding path.
      return BasicColumn(header, header);
    }

    public static GridViewColumn BasicColumn(string header, string displayMember)
    {
      return new GridViewColumn()
      {
        Header = header,
        DisplayMemberBinding = GetBinding(displayMember),
      };
    }

    static BindingBase GetBinding(string displayMember)
    {
      // A null member leaves DisplayMemberBinding null, so such a column can't be passed to
      // Format.
      if (displayMember == null)
      {
        return null;
      }
      return new Binding(displayMember);
    }

    public static GridViewColumn Format(this GridViewColumn column, string format)
    {
      // Must run before the binding is in use, since WPF rejects changes to a Binding after it has
      // been applied.
      column.DisplayMemberBinding.StringFormat = format;
      return column;
    }

    public static GridViewColumn Sort(this GridViewColumn column, ListSortDirection? defaultSort)
    {
      SortableListViewResources.SetSortDirection(column, defaultSort);
      return column;
    }

    public static GridViewColumn Sort(this GridViewColumn column, string propertyName, ListSortDirection? defaultSort)
    {
      SortableListViewResources.SetSortProperty(column, propertyName);
      return column.Sort(defaultSort);
    }

    public static GridViewColumn Style(this GridViewColumn column, Style cellStyle)
    {
      SortableListViewResources.SetCellStyle(column, cellStyle);
      return column;
    }

    public static GridViewColumn RightAlign(this GridViewColumn column)
    {
      // Replaces any cell style set earlier through Style, because both write the same attached
      // value.
      SortableListViewResources.SetCellStyle(column, new Style()
      {
        Setters =
              {
                  new Setter(
                      Control.HorizontalContentAlignmentProperty,
                      HorizontalAlignment.Right),
              },
      });
      return column;
    }

    public static GridViewColumn Width(this GridViewColumn column, double width)
    {
      column.Width = width;
      return column;
    }
  }
}
