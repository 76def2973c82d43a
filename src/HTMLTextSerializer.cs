/*
 * Maps WPF text dependency properties to attribute handlers and defines the handler base that
 * turns property values into HTML attributes and RTF items. TextAttributeMapping holds a static
 * lookup that its static constructor fills, and serializers ask it for a property's handler. Each
 * handler works in two phases. ApplyValue, called once per value, may add an RTF item and returns
 * an interim value. ApplyFinalValue then receives the interim values of one group and writes the
 * HTML; SimpleTextAttributeHandler does this by writing each name and value as its own attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Markup;

namespace AlviVik.XAMLUtilities
{
    public static class TextAttributeMapping
    {
        /// <summary>
        /// The dictionary's field initializer runs before this constructor body even though it is
        /// declared below, so the map exists when these registrations run. Only font size,
        /// background and foreground also produce RTF items, and their factories cast the value,
        /// for example FontSize to double.
        /// </summary>
        static TextAttributeMapping()
        {
            RegisterPropertyToAttributeMapping(Table.CellSpacingProperty,
                new SimpleTextAttributeHandler("cellspacing"));

            RegisterPropertyToAttributeMapping(Hyperlink.NavigateUriProperty,
                new SimpleTextAttributeHandler("href"));

            RegisterPropertyToAttributeMapping(TextElement.FontSizeProperty,
                new CssAttributeHandler("font-size")
                {
                    RtfItemFactory = (context, value) => new RtfChangeFontSize((double)value),
                });

            RegisterPropertyToAttributeMapping(TextElement.BackgroundProperty,
                new CssBrushAttributeHandler("background-color")
                {
                    RtfItemFactory = (context, value) => new RtfChangeBackgroundColor((Brush)value),
                });

            RegisterPropertyToAttributeMapping(TextElement.FontWeightProperty,
                new CssAttributeHandler("font-weight"));

            RegisterPropertyToAttributeMapping(TextElement.ForegroundProperty,
                new CssBrushAttributeHandler("color")
                {
                    RtfItemFactory = (context, value) => new RtfChangeFontColor((Brush)value),
                });

            RegisterPropertyToAttributeMapping(Block.TextAlignmentProperty,
                new CssAttributeHandler("text-align"));

            RegisterPropertyToAttributeMapping(Block.PaddingProperty,
                new CssThicknessAttributeHandler("padding"));

            RegisterPropertyToAttributeMapping(TextElement.FontFamilyProperty,
                new CssFontFamilyAttributeHandler("font-family"));
        }

        /// <summary>
        /// One handler per DependencyProperty.
        /// </summary>
        private static Dictionary<DependencyProperty, ITextAttributeHandler> propertyToAttributeMappings =
            new Dictionary<DependencyProperty, ITextAttributeHandler>();

        public static void RegisterPropertyToAttributeMapping(
            DependencyProperty property, ITextAttributeHandler handler)
        {
            // Dictionary.Add throws ArgumentException when the property is already mapped,
            // including the nine properties registered above, so an existing mapping cannot be
            // replaced.
            propertyToAttributeMappings.Add(property, handler);
        }

        public static ITextAttributeHandler GetTextAttributeHandler(DependencyProperty property)
        {
            ITextAttributeHandler retval;
            // TryGetValue leaves the result at its default, so a property with no registered
            // handler yields null.
            propertyToAttributeMappings.TryGetValue(property, out retval);

            return retval;
        }
    }

    public abstract class BaseTextAttributeHandler<TContextType> : ITextAttributeHandler
    {
        #region Abstract Members
        public abstract TextAttributeType AttributeType { get; }
        #endregion

        /// <summary>
        /// Optional; when it is set, ApplyValue adds the item it creates at the current RTF
        /// insertion point.
        /// </summary>
        public Func<TextSerializerContext, Object, RtfItem> RtfItemFactory { get; set; }

        public TContextType ApplyValue(DependencyObject targetObject, TextSerializerContext context, DependencyProperty property, Object value)
        {
            if (RtfItemFactory != null)
            {
                // The RTF item is added before aggregation, so it lands in whichever RTF group is
                // open while the element's attributes are processed.
                context.RtfInsertionPoint.Items.Add(RtfItemFactory(context, value));
            }

            return AggregateValue(targetObject, context, property, value);
        }

        object ITextAttributeHandler.ApplyValue(
            DependencyObject targetObject, TextSerializerContext context, DependencyProperty property, Object value)
        {
            return ApplyValue(targetObject, context, property, value);
        }

        protected abstract TContextType AggregateValue(
            DependencyObject targetObject, TextSerializerContext context, DependencyProperty property, Object value);

        public abstract void ApplyFinalValue(DependencyObject targetObject, TextSerializerContext context,
            IEnumerable<TContextType> attributeContext);

        void ITextAttributeHandler.ApplyFinalValue(DependencyObject targetObject, TextSerializerContext context,
            System.Collections.IEnumerable attributeContext)
        {
            // Cast is lazy: an interim value of another type throws InvalidCastException only when
            // the typed override enumerates it.
            ApplyFinalValue(targetObject, context, attributeContext.Cast<TContextType>());
        }
    }

    public class SimpleTextAttributeHandler : BaseTextAttributeHandler<KeyValuePair<string, string>>
    {
        public SimpleTextAttributeHandler(string attributeName)
        {
            AttributeName = attributeName;
        }

        public override TextAttributeType AttributeType
        {
            get { return TextAttributeType.Simple; }
        }

        public string AttributeName { get; set; }

        protected override KeyValuePair<string, string> AggregateValue(
            DependencyObject targetObject, TextSerializerContext context, DependencyProperty property, Object value)
        {
            // value.ToString() throws NullReferenceException on a null value; for the table's
            // cellpadding, the literal "0" yields the pair cellpadding and 0.
            return new KeyValuePair<string, string>(AttributeName, value.ToString());
        }

        public override void ApplyFinalValue(DependencyObject targetObject, TextSerializerContext context,
            IEnumerable<KeyValuePair<string, string>> attributeContext)
        {
            foreach (KeyValuePair<string, string> attr in attributeContext)
            {
                // One attribute per pair, written in group order onto the still-open start tag.
                context.Body.WriteAttributeString(attr.Key, attr.Value);
            }
        }
    }
}
