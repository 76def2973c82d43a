/*
 * Holds the two column view models on either side of a grid splitter. Setting a settings name on
 * the splitter passes a derived name down to each column, so each column stores its own settings
 * under a key based on the splitter's.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AlviVik.TDMCore;

namespace AlviVik.XAMLUtilities
{
  public class GridSplitterView : ViewModelBase, ISettingsObject
  {
    private GridColumnView _FirstColumn;
    private GridColumnView _SecondColumn;
    private String settingName;

    /// <summary>
    /// Registered update data for FirstColumn; its getter and setter go through this object instead
    /// of reading or writing the field directly.
    /// </summary>
    public static PropertyUpdatePropertyData FirstColumnProperty =
      PropertyUpdateData.GetPropertyUpdateData(typeof(GridSplitterView), "FirstColumn");
    [NameObject]
    [Lazy]
    [OwnedObject]
    public GridColumnView FirstColumn
    {
      get
      {
        return FirstColumnProperty.GetPropertyValue<GridColumnView>(this, ref _FirstColumn);
      }
      set
      {
        FirstColumnProperty.UpdatePropertyValue<GridColumnView>(this, ref _FirstColumn, value);
      }
    }

    public static PropertyUpdatePropertyData SecondColumnProperty =
      PropertyUpdateData.GetPropertyUpdateData(typeof(GridSplitterView), "SecondColumn");
    [Lazy]
    [NameObject]
    [OwnedObject]
    public GridColumnView SecondColumn
    {
      get
      {
        return SecondColumnProperty.GetPropertyValue<GridColumnView>(this, ref _SecondColumn);
      }
      set
      {
        SecondColumnProperty.UpdatePropertyValue<GridColumnView>(this, ref _SecondColumn, value);
      }
    }

    public String SettingName
    {
      get
      {
        return settingName;
      }
      set
      {
        // Each column gets the splitter's name plus a fixed suffix: setting "Main" yields
        // "Main.FirstColumn" and "Main.SecondColumn", which keeps the two columns' stored settings
        // apart.
        settingName = value;
        FirstColumn.SettingName = String.Format("{0}.{1}", value, "FirstColumn");
        SecondColumn.SettingName = String.Format("{0}.{1}", value, "SecondColumn");
      }
    }
  }
}
