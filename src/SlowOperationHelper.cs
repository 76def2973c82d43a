/*
 * Runs an action synchronously on the caller's thread while the main window shows a wait cursor
 * and the shared Instance reports Working. The finally block restores both, even when the action
 * throws.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace AlviVik.XAMLUtilities
{
  public class SlowOperationHelper : NotifyPropertyChangedBase
  {
    private SlowOperationHelper()
    {
    }

    public static readonly SlowOperationHelper Instance = new SlowOperationHelper();

    public static PropertyUpdatePropertyData WorkingProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(SlowOperationHelper), "Working");
    private bool _Working;
    public bool Working
    {
      get { return WorkingProperty.GetPropertyValue(this, ref _Working); }
      private set { WorkingProperty.UpdatePropertyValue(this, ref _Working, value); }
    }

    public void DoPossiblySlowAction(string description, Action action)
    {
      // Must run on the UI thread, since the main window is read and changed directly.
      FrameworkElement mainWindow = System.Windows.Application.Current.MainWindow;
      Cursor previousCursor = mainWindow.Cursor;
      mainWindow.Cursor = Cursors.Wait;
      Working = true;
      try
      {
        action();
      }
      finally
      {
        mainWindow.Cursor = previousCursor;
        Working = false;
      }
    }
  }
}
