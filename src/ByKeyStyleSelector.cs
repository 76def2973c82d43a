/*
 * Picks a style by resolving the fixed Key from the container upward, ignoring the item; a
 * resource that is not a Style gives null, while a missing key makes FindResource throw.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlviVik.XAMLUtilities
{
    public class ByKeyStyleSelector : StyleSelector
    {
        public ByKeyStyleSelector() {
        }

        public ByKeyStyleSelector(object key) {
            this.Key = key;
        }

        public object Key { get; set; }
        public override Style SelectStyle(object item, DependencyObject container) {
            FrameworkElement element = container as FrameworkElement;
            return element.FindResource(this.Key) as Style;
        }
    }
}
