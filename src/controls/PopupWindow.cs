/*
 * A window that shows a PopupView as a dialog. ShowDialog builds a window owned by the main
 * window, sizes it, applies an optional style and turns the Close command's parameter into a
 * dialog result. The ResizeWindowMode attached property makes any element in the window a resize
 * grip. A press on a grip sends the window a system size command through the handle captured in
 * OnSourceInitialized, so that must run before a grip is used.
 */
namespace AlviVik.XAMLUtilities {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using System.Runtime.InteropServices;
    using System.Windows.Interop;

    public class PopupWindow : Window {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        const int WM_SYSCOMMAND = 0x112;
        const int SC_SIZE = 0xF000;

        HwndSource hwndSource;

        #region ResizeWindowMode

        public static readonly DependencyProperty ResizeWindowModeProperty = DependencyProperty.RegisterAttached("ResizeWindowMode", typeof(ResizeWindowMode), typeof(PopupWindow), new UIPropertyMetadata(ResizeWindowMode.None, ResizeWindowModeChanged));

        /// <summary>
        /// Indexed by the numeric value of the mode, so the entries must stay in the order of the
        /// enum's values; the null entry clears the element's own cursor.
        /// </summary>
        static Cursor[] ResizeCursors = new[] { null, Cursors.SizeWE, Cursors.SizeWE, Cursors.SizeNS, Cursors.SizeNWSE, Cursors.SizeNESW, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeNWSE };

        #endregion

        static PopupWindow() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupWindow), new FrameworkPropertyMetadata(typeof(PopupWindow)));
        }

        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            hwndSource = (HwndSource)PresentationSource.FromVisual(this);
        }

        /// <summary>
        /// When a handler is attached, it gets the fully configured popup in place of the modal
        /// show, and ShowDialog returns whatever result the Close command recorded while the
        /// handler ran.
        /// </summary>
        static public event Action<PopupWindow> ShowDialogOverride;

        public static bool? ShowDialog(PopupView view) {
            var popup = new PopupWindow {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow,
                ShowInTaskbar = false
            };
            // Only Manual gets an explicit size: half the main window's width and three quarters
            // of its height, so 1200 by 800 gives 600 by 600. Other modes leave sizing to the
            // window.
            switch (view.SizeToContent) {
                case SizeToContent.Manual: {
                        popup.Width = Application.Current.MainWindow.ActualWidth * 0.5;
                        popup.Height = Application.Current.MainWindow.ActualHeight * 0.75;
                        break;
                    }
            }
            if (view.WindowStyleKey != null) {
                popup.SetResourceReference(StyleProperty, view.WindowStyleKey);
            }
            bool? result = null;
            // A Close with no parameter leaves the result null. An IConvertible parameter is
            // converted, so the string "False" yields false, and any other object counts as true.
            popup.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (sender, e) => {
                if (e.Parameter != null) {
                    if (e.Parameter is IConvertible) {
                        popup.DialogResult = result = Convert.ToBoolean(e.Parameter);
                    } else {
                        popup.DialogResult = result = true;
                    }
                }
                popup.Close();
            }));
            popup.DataContext = view;
            if (ShowDialogOverride != null) {
                ShowDialogOverride(popup);
            } else {
                popup.ShowDialog();
            }
            return result;
        }

        public static void ShowDialog(PopupView view, Action<bool?> completed) {
            // Queues the modal show on the current thread's dispatcher so it runs after the caller
            // returns, then hands the result to completed on that same thread.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action((() => {
                bool? result = PopupWindow.ShowDialog(view);
                if (completed != null) {
                    completed(result);
                }
            })));
        }

        #region ResizeWindowMode

        public static ResizeWindowMode GetResizeWindowMode(DependencyObject obj) {
            return (ResizeWindowMode)obj.GetValue(ResizeWindowModeProperty);
        }

        public static void SetResizeWindowMode(DependencyObject obj, ResizeWindowMode value) {
            obj.SetValue(ResizeWindowModeProperty, value);
        }

        private static void ResizeWindowModeChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var resizeWindowMode = (ResizeWindowMode)e.NewValue;
            var frameworkElement = sender as FrameworkElement;

            frameworkElement.Cursor = ResizeCursors[(int)resizeWindowMode];
            // Detaching first keeps repeated changes from stacking handlers; None only resets the
            // cursor and leaves no handler attached.
            frameworkElement.MouseLeftButtonDown -= handle_MouseLeftButtonDown;

            if (resizeWindowMode == ResizeWindowMode.None)
                return;

            frameworkElement.MouseLeftButtonDown += handle_MouseLeftButtonDown;
        }

        static void handle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            var frameworkElement = sender as FrameworkElement;
            var resizeWindowMode = GetResizeWindowMode(frameworkElement);
            var parent = Window.GetWindow(frameworkElement) as PopupWindow;
            // ORs the mode into SC_SIZE so the system sizing loop drags the matching edge or
            // corner, as if the window border itself had been grabbed.
            SendMessage(parent.hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(SC_SIZE | (int)resizeWindowMode), IntPtr.Zero);
        }

        #endregion
    }
}
