/*
 * A ContentControl tied to one GridViewColumn through Column; each measure pass can widen that
 * column's desired width to fit the content, and its default look comes from a style keyed to this
 * type.
 */
namespace AlviVik.XAMLUtilities {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Reflection;
    using System.Windows.Controls.Primitives;

    public class GridViewColumnsItem : ContentControl {
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register("Column", typeof(GridViewColumn), typeof(GridViewColumnsItem), new UIPropertyMetadata(null));        

        static GridViewColumnsItem() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewColumnsItem), new FrameworkPropertyMetadata(typeof(GridViewColumnsItem)));
        }

        public GridViewColumn Column {
            get { return (GridViewColumn)GetValue(ColumnProperty); }
            set { SetValue(ColumnProperty, value); }
        }

        /// <summary>
        /// Measures with unlimited space so the full content width is known. It then raises the
        /// column's non-public DesiredWidth through reflection but never lowers it: content 120
        /// wide against 80 sets 120, while content 60 leaves 80. Column must be set before
        /// measuring.
        /// </summary>
        protected override Size MeasureOverride(Size constraint) {
            var desiredSize = base.MeasureOverride(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            var desiredWidthProperty = typeof(GridViewColumn).GetProperty("DesiredWidth", BindingFlags.Instance | BindingFlags.NonPublic);
            var desiredWidth = (double)desiredWidthProperty.GetValue(Column, null);
            if (desiredSize.Width > desiredWidth) {
                desiredWidthProperty.SetValue(Column, desiredSize.Width, null);
            }
            return desiredSize;
        }
    }
}
