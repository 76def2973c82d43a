/*
 * Wraps a stateful list model together with a grid splitter view. It spreads one settings name to
 * both, so the list and the splitter keep their settings under related keys.
 */
using System;
using System.Windows.Controls;
using AlviVik.TDMCore;

namespace AlviVik.XAMLUtilities
{
  public class ListViewModelWithSummaryPreview : ListViewModelWrapper, ISettingsObject
  {
    /// <summary>
    /// Update data for SplitterView, used by its getter and setter.
    /// </summary>
    public static PropertyUpdatePropertyData SplitterViewProperty =
      PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModelWithSummaryPreview), "SplitterView");
    private GridSplitterView _SplitterView;
    private String settingName;

    public ListViewModelWithSummaryPreview(IHaveState model)
      : base(model)
    {
    }

    [Lazy]
    [OwnedObject]
    public GridSplitterView SplitterView
    {
      get
      {
        return SplitterViewProperty.GetPropertyValue<GridSplitterView>(this, ref _SplitterView);
      }
      set
      {
        SplitterViewProperty.UpdatePropertyValue<GridSplitterView>(this, ref _SplitterView, value);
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
        // Setting "Orders" names the wrapped model "Orders.List" if it implements ISettingsObject,
        // and names the splitter "Orders.Splitter". A model without ISettingsObject is skipped.
        settingName = value;
        ISettingsObject settingsObject = Model as ISettingsObject;
        if (settingsObject != null)
        {
          settingsObject.SettingName = String.Format("{0}.List", value);
        }
        SplitterView.SettingName = String.Format("{0}.Splitter", value);
      }
    }
  }
}
