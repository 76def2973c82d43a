namespace AlviVik.XAMLUtilities {
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;

    public static class Utilities {
        /// <summary>
        /// The nearest ancestor of the element that is of the type, walking up the visual tree, and the logical tree where
        /// the visual one ends (content elements, popups); null when there is none.
        /// </summary>
        public static DependencyObject FindAncestor(Type ancestorType, DependencyObject element) {
            if (ancestorType == null)
                return null;

            for (var ancestor = GetParent(element); ancestor != null; ancestor = GetParent(ancestor)) {
                if (ancestorType.IsInstanceOfType(ancestor))
                    return ancestor;
            }
            return null;
        }

        static DependencyObject GetParent(DependencyObject element) {
            if (element == null)
                return null;

            DependencyObject parent = null;
            if (element is Visual || element is Visual3D)
                parent = VisualTreeHelper.GetParent(element);
            else if (element is ContentElement)
                parent = ContentOperations.GetParent((ContentElement)element);

            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
