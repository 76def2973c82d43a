/*
 * Defines two attached properties that are inherited down the element tree: StateHost, the nearest
 * IHaveState that can host states, and IsInsideSelection, a bool that defaults to false. StateHost
 * is coerced so that a value not allowed to host is replaced by an owner whose HostState is true.
 */
using System.Windows;
using System.Xml.Serialization;

namespace AlviVik.XAMLUtilities
{
    public static class StateManagement
    {
        public static readonly DependencyProperty StateHostProperty = DependencyProperty.RegisterAttached("StateHost", typeof(IHaveState), typeof(StateManagement), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, null, CoerceStateHost));
        public static IHaveState GetStateHost(DependencyObject obj) {
            return (IHaveState)obj.GetValue(StateManagement.StateHostProperty);
        }
        public static void SetStateHost(DependencyObject obj, IHaveState value) {
            obj.SetValue(StateManagement.StateHostProperty, value);
        }
        /// <summary>
        /// Null and non-IHaveState values become null. A value whose HostState is false is replaced
        /// by the owner that GetOwner finds with HostState true, so a BaseHaveState set to false
        /// yields its hosting owner.
        /// </summary>
        private static IHaveState CoerceStateHost(DependencyObject d, object newValue){
            var value = newValue as IHaveState;
            if(value != null)
            {
                if (value.HostState)  // Just return the value if it's capable of hosting
                    return value;
                else // Find the owner that is capable of hosting
                    return value.GetOwner<IHaveState>(hs => hs.HostState);
            }

            return null;
        }

        public static readonly DependencyProperty IsInsideSelectionProperty = DependencyProperty.RegisterAttached("IsInsideSelection", typeof(bool), typeof(StateManagement), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));
        public static bool GetIsInsideSelection(DependencyObject obj) {
            return (bool)obj.GetValue(StateManagement.IsInsideSelectionProperty);
        }
        public static void SetIsInsideSelection(DependencyObject obj, bool value) {
            obj.SetValue(StateManagement.IsInsideSelectionProperty, value);
        }
    }
}
