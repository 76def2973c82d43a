/*
 * Finds help content for a model and shows it. GetInfoDocument builds a resource name from the
 * model's string value, its ViewID or its type name, optionally adds a category suffix, and wraps
 * a matching resource in a ResourceRtfView. GetInfoObject falls back to what an ISupportInfo view
 * model offers. ShowObject puts the result into Model. Resource lookups depend on the static
 * InfoResourceManager having been set beforehand.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using AlviVik.TDMCore;
using System.Windows.Threading;

namespace AlviVik.XAMLUtilities
{
  public class InfoView : TemplateViewBase, IDescribedObject
  {
    /// <summary>
    /// While this is null, ShowObject returns at once and GetInfoDocument returns null.
    /// </summary>
    public static ResourceManager InfoResourceManager;
    public static ResourceKey InfoViewIconKey = new ComponentResourceKey(typeof(InfoView), 0);
    public static PropertyUpdatePropertyData ShowInfoCommandProperty =
      PropertyUpdateData.GetPropertyUpdateData(typeof(InfoView), "ShowInfoCommand");
    private ShowInfoCommand _ShowInfoCommand;

    public InfoView()
    {
      Name = "Information";
      Icon = new IconView(InfoViewIconKey);
    }

    [OwnedObject]
    [Lazy]
    public ShowInfoCommand ShowInfoCommand
    {
      get
      {
        return ShowInfoCommandProperty.GetPropertyValue<ShowInfoCommand>(this, ref _ShowInfoCommand);
      }
      set
      {
        ShowInfoCommandProperty.UpdatePropertyValue<ShowInfoCommand>(this, ref _ShowInfoCommand, value);
      }
    }

    public void ShowObject(object model)
    {
      if (InfoResourceManager == null || model == null)
      {
        return;
      }
      Object newModel = GetInfoObject(model);
      if (newModel != null)
      {
        // Model is cleared now, and the new one is assigned later at ApplicationIdle priority on
        // the dispatcher of the calling thread.
        Model = null;
        Dispatcher.CurrentDispatcher.BeginInvoke(
          new Action(
            delegate()
            {
              Model = newModel;
            }
          ),
          DispatcherPriority.ApplicationIdle,
          null);
      }
    }

    public static Object GetInfoObject(object model)
    {
      object returnValue = null;
      IViewModel viewModel = model as IViewModel;
      returnValue = GetInfoDocument(model, null);
      if (returnValue == null)
      {
        ISupportInfo supportsInfo = viewModel as ISupportInfo;
        if (supportsInfo != null)
        {
          // A Type, or the UseThisPlaceholder marker, means the view model itself is the info
          // object. A string is a view ID for a nested InfoView over the same model. Anything else
          // is returned as it is.
          Type infoObjectType = supportsInfo.InfoObject as Type;
          if (infoObjectType != null)
          {
            return supportsInfo;
          }
          else if (supportsInfo.InfoObject is String)
          {
            return new InfoView {Model = supportsInfo, ViewID = supportsInfo.InfoObject as String};
          }     
          else if (supportsInfo.InfoObject == EditableViewModel.UseThisPlaceholder)
          {
            return supportsInfo;
          }
          return supportsInfo.InfoObject;
        }
      }   
      return returnValue;
    }
    public static RtfView GetInfoDocument(object model, String category)
    {
      IViewModel viewModel = model as IViewModel;
      string name = null;
      if (viewModel != null)
      {
        name = viewModel.ViewID;
      }
      // A string model overrides any ViewID, and the type name is used only when neither of them
      // gave a name.
      if (model is string)
      {
        name = (string)model;
      }
      if (name == null && model != null)
      {
        Type modelType = model as Type ?? model.GetType();
        name = modelType.Name;
      }
      // Example: a model of type Foo with category "Edit" looks up the resource "Foo_Edit".
      if (category != null)
      {
        name = String.Format("{0}_{1}", name, category);
      }
      if (InfoResourceManager != null && InfoResourceManager.GetObject(name) != null)
      {
        return new ResourceRtfView { ResourceManager = InfoResourceManager, ResourceName = name};
      }
      return null;
    }

    public string Description
    {
      get { return "View Information"; }
    }
  }
}
