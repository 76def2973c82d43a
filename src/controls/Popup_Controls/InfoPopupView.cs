/*
 * Shows a help popup for a view model. ShowInfoPopup looks up RTF text by the model's ViewID,
 * handles each name at most once per process, and skips names the user has hidden, which are kept
 * in application settings. The popup's extra command sets DontShowAgain and then closes the popup,
 * and the dialog callback records the name as hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlviVik.TDMCore;
using System.Windows;
using System.Resources;

namespace AlviVik.XAMLUtilities
{
  public class InfoPopupView : PopupView
  {
    public InfoPopupView()
      : this(null)
    {
    }
    public InfoPopupView(Object model)
      : base(model)
    { }

    public static void ShowInfoPopup(IViewModel info)
    {
      String popupName = info.ViewID;
      // All four checks must pass: a resource manager exists, a ViewID exists, the name has not
      // been handled this session, and a resource with that name exists.
      if (InfoPopupResourceManager != null
        && popupName != null
        && !popupsThatHaveAlreadyBeenShown.ContainsKey(popupName)
        && InfoPopupResourceManager.GetObject(popupName) != null)
      {
        // The name is recorded before the hidden-list check, so a hidden name is not checked again
        // later in the same session.
        popupsThatHaveAlreadyBeenShown.Add(popupName, true);
        // The settings collection can start out null, so it is created before Contains is called
        // on it.
        if (Properties.Settings.Default.HiddenInfoPopups == null)
        {
          Properties.Settings.Default.HiddenInfoPopups = new System.Collections.Specialized.StringCollection();
        }
        if (!Properties.Settings.Default.HiddenInfoPopups.Contains(popupName))
        {
          InfoPopupView popup = new InfoPopupView();
          popup.Model = new ResourceRtfView()
          {
            ResourceManager = InfoPopupResourceManager,
            ResourceName = popupName,
          };
          if (InfoPopupTitleResourceManager != null)
          {
            popup.Name = InfoPopupTitleResourceManager.GetString(popupName);
          }
          PopupWindow.ShowDialog(popup, result =>
            {
              if (popup.DontShowAgain)
              {
                Properties.Settings.Default.HiddenInfoPopups.Add(popupName);
                Properties.Settings.Default.Save();
              }
            }
          );
        }
      }
    }
    public static ResourceManager InfoPopupResourceManager = null;
    public static ResourceManager InfoPopupTitleResourceManager = null;
    /// <summary>
    /// Process-wide record of names already handled; nothing in this class ever clears it.
    /// </summary>
    private static Dictionary<String, Boolean> popupsThatHaveAlreadyBeenShown = new Dictionary<String, Boolean>();

    private CommandView closeAndHideCommand;
    public CommandView CloseAndHideCommand
    {
      get
      {
        if (closeAndHideCommand == null)
        {
          DelegateCommand command = new DelegateCommand
          {
            Name = "Don't show again",
            Execute = p =>
            {
              DontShowAgain = true;
              CloseCommand.Model.Execute(p);
            }
          };
          CloseAndHideCommand = new CommandView(command);
        }
        return closeAndHideCommand;
      }
      set
      {
        this.UpdatePropertyValue(ref closeAndHideCommand, value);
      }
    }
    private Boolean dontShowAgain;
    public Boolean DontShowAgain
    {
      get
      {
        return dontShowAgain;
      }
      set
      {
        this.UpdatePropertyValue(ref dontShowAgain, value);
      }
    }

  }
}
