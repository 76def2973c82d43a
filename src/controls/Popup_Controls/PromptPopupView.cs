/*
 * Yes/no/cancel prompt dialog. SetupPrompt builds a popup with the given title, sizes it to its
 * content and labels the three buttons. ShowPrompt shows it modally and either returns the dialog
 * result or passes it to a callback. Yes and No reuse the close command with the parameters true
 * and false, and cancel is the close command itself.
 */
using System;
using AlviVik.TDMCore;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
  public class PromptPopupView: PopupView
  {
    private CommandView yes;
    private CommandView no;
    public CommandView Yes
    {
      get
      {
        if (yes == null)
        {
          // Built on first read from CloseCommand.Model, so reading Yes also creates the close
          // command.
          Yes = new CommandView(CloseCommand.Model)
          {
            Parameter = true,
            IsDefault = true,
          };
        }
        return yes;
      }
      set
      {
        this.UpdatePropertyValue(ref yes, value);
      }
    }
    public CommandView No
    {
      get
      {
        if (no == null)
        {
          No = new CommandView(CloseCommand.Model)
          {
            Parameter = false,
            IsCancel = false,
          };
        }
        return no;
      }
      set
      {
        this.UpdatePropertyValue(ref no, value);
      }
    }

    public PromptPopupView()
    { }
    public PromptPopupView(Object model)
      : base(model)
    {}

    /// <summary>
    /// A string prompt is wrapped in a StringView before it is shown.
    /// </summary>
    public static bool? ShowPrompt(String title, String prompt, String yes, String no, String cancel)
    {
      return ShowPrompt(title, new StringView(prompt), yes, no, cancel);
    }
    public static bool? ShowPrompt(String title, Object prompt, String yes, String no, String cancel)
    {
      PromptPopupView popup = SetupPrompt(title, prompt, yes, no, cancel);
      return PopupWindow.ShowDialog(popup);
    }
    public static void ShowPrompt(String title, String prompt, String yes, String no, String cancel, Action<bool?> action)
    {
      ShowPrompt(title, new StringView(prompt), yes, no, cancel, action);
    }
    public static void ShowPrompt(String title, Object prompt, String yes, String no, String cancel, Action<bool?> action)
    {
      PromptPopupView popup = SetupPrompt(title, prompt, yes, no, cancel);
      PopupWindow.ShowDialog(popup, action);
    }
    public static PromptPopupView SetupPrompt(String title, Object prompt, String yes, String no, String cancel)
    {
      PromptPopupView popup = new PromptPopupView(prompt)
      {
        Name = title,
      };
      popup.SizeToContent = SizeToContent.WidthAndHeight;
      // Reading popup.Yes, popup.No and CloseCommand here creates those commands on first access,
      // before their labels are set.
      InitializeCommand(popup.Yes, yes);
      InitializeCommand(popup.No, no);
      InitializeCommand(popup.CloseCommand, cancel);
      return popup;
    }

    private static void InitializeCommand(CommandView command, String text)
    {
      // A null label hides that button; for example, passing null for cancel leaves only yes and
      // no. A label serves as both name and description.
      if (text != null)
      {
        command.Description = command.Name = text;
      }
      else
      {
        command.Visibility = Visibility.Collapsed;
      }
    }
  }
}
