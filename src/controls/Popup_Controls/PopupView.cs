/*
 * Base view model for popup windows. It carries a window style key, a size-to-content mode, and a
 * close command that is built on first read from ApplicationCommands.Close with an icon and empty
 * text.
 */
using System;
using System.Windows;
using System.Windows.Input;
using AlviVik.TDMCore;

namespace AlviVik.XAMLUtilities
{
  public class PopupView: DefaultView
  {
    public PopupView()
    {
    }
    public PopupView(object model)
      : base(model)
    {
    }

    /// <summary>
    /// Update data for WindowStyleKey, used by its getter and setter.
    /// </summary>
    public static PropertyUpdatePropertyData WindowStyleKeyProperty =
      PropertyUpdateData.GetPropertyUpdateData(typeof(PopupView), "WindowStyleKey");
    private object _WindowStyleKey;

    public object WindowStyleKey
    {
      get
      {
        return WindowStyleKeyProperty.GetPropertyValue<object>(this, ref _WindowStyleKey);
      }
      set
      {
        WindowStyleKeyProperty.UpdatePropertyValue<object>(this, ref _WindowStyleKey, value);
      }
    }

    public static ResourceKey CloseCommandIconKey = new ComponentResourceKey(typeof(PopupView), 0);
    private CommandView closeCommand;
    [OwnedObject]
    public CommandView CloseCommand
    {
      get
      {
        // The command is created through the setter, not the field, so this first assignment goes
        // through UpdatePropertyValue like any later one.
        if (closeCommand == null)
        {
          CloseCommand = new CommandView(ApplicationCommands.Close)
          {
            Name = String.Empty,
            Icon = new IconView(CloseCommandIconKey)
          };
        }
        return closeCommand;
      }
      set
      {
        this.UpdatePropertyValue(ref closeCommand, value);
      }
    }
    /// <summary>
    /// Starts as SizeToContent.Manual, the zero value of the enum, until it is set.
    /// </summary>
    private SizeToContent sizeToContent;
    public SizeToContent SizeToContent
    {
      get
      {
        return sizeToContent;
      }
      set
      {
        this.UpdatePropertyValue(ref sizeToContent, value);
      }
    }
  }
}
