/*
 * Provides attached properties that let a command source refresh its command's can-execute status
 * whenever its CommandParameter changes. Setting MonitorCommandParameter to true or false turns on
 * or off, through BindableValue, a watch on ButtonBase.CommandParameterProperty whose callback is
 * UpdateCanExecuteChanged. MonitorCommandParameterValue is a second attached property of type
 * BindableValue, registered on the same class.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AlviVik.XAMLUtilities;

namespace AlviVik.XAMLUtilities
{
    public static class CommandBehavior
    {
        public static readonly DependencyProperty MonitorCommandParameterValueProperty
            = DependencyProperty.RegisterAttached("MonitorCommandParameterValue", typeof(BindableValue), typeof(CommandBehavior), new UIPropertyMetadata(null));
        public static BindableValue GetMonitorCommandParameterValue(DependencyObject obj)
        {
            return (BindableValue)obj.GetValue(MonitorCommandParameterValueProperty);
        }

        public static void SetMonitorCommandParameterValue(DependencyObject obj, BindableValue value)
        {
            obj.SetValue(MonitorCommandParameterValueProperty, value);
        }

        // Using a DependencyProperty as the backing store for MonitorCommandParameter.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MonitorCommandParameterProperty = DependencyProperty.RegisterAttached("MonitorCommandParameter", typeof(bool), typeof(CommandBehavior), new UIPropertyMetadata(false, MonitorCommandParameterChanged));
        public static bool GetMonitorCommandParameter(this DependencyObject obj) {
            return (bool)obj.GetValue(MonitorCommandParameterProperty);
        }

        public static void SetMonitorCommandParameter(this DependencyObject obj, bool value) {
            obj.SetValue(MonitorCommandParameterProperty, value);
        }

        private static void MonitorCommandParameterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            // A new value of true enables the watch and false disables it, always with the same
            // callback.
            BindableValue.EnableBoundPropertyChanged(obj, (bool)e.NewValue, ButtonBase.CommandParameterProperty, null, UpdateCanExecuteChanged);
        }

        /// <summary>
        /// Routed commands are refreshed by asking CommandManager to requery all commands, while
        /// INamedCommand instances raise their own CanExecuteChanged; any other command is left
        /// alone. The sender is cast to ICommandSource, as ButtonBase is.
        /// </summary>
        private static void UpdateCanExecuteChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var cmdSource = sender as ICommandSource;
            if (cmdSource.Command is RoutedCommand){
                CommandManager.InvalidateRequerySuggested();
            }
            INamedCommand command;
            if((command = cmdSource.Command as INamedCommand) != null){
                command.FireCanExecuteChanged();
            }
        }

    }
}
