/*
 * Template view that adds a decoration object and the Dock side on which it is placed. Both
 * properties go through static PropertyUpdatePropertyData fields, looked up by property name,
 * which read and write the backing fields.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlviVik.XAMLUtilities
{
    public class DecoratedView : TemplateViewBase
    {
        public DecoratedView()
            : base()
        {
        }

        public DecoratedView(object model)
            : base(model)
        {
        }

        private object _Decoration;

        public static PropertyUpdatePropertyData DecorationProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(DecoratedView), "Decoration");

        /// <summary>
        /// Marked OwnedObject, like other owned members in this library.
        /// </summary>
        [OwnedObject]
        public object Decoration
        {
            get { return DecorationProperty.GetPropertyValue(this, ref _Decoration); }
            set { DecorationProperty.UpdatePropertyValue(this, ref _Decoration, value); }
        }

        private Dock _DecorationPosition;

        public static PropertyUpdatePropertyData DecorationPositionProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(DecoratedView), "DecorationPosition");

        /// <summary>
        /// The backing field starts as default(Dock), which is Dock.Left, until a value is set.
        /// </summary>
        public Dock DecorationPosition
        {
            get { return DecorationPositionProperty.GetPropertyValue(this, ref _DecorationPosition); }
            set { DecorationPositionProperty.UpdatePropertyValue(this, ref _DecorationPosition, value); }
        }
    }
}
