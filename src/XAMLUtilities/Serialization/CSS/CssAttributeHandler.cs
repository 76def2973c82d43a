/*
 * Turns dependency property values into CSS declarations and writes them out as one HTML style
 * attribute. AggregateValue pairs the handler's AttributeName with a string form of the value.
 * ApplyFinalValue then joins all gathered pairs into "name: value;" text on the context's Body
 * writer. The subclasses change only how a value becomes a string, for brushes, thicknesses and
 * font families.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace AlviVik.XAMLUtilities
{
    public class CssAttributeHandler : BaseTextAttributeHandler<KeyValuePair<string, string>>
    {
        /// <summary>
        /// Produces one declaration with a trailing semicolon. For example, the pair ("color",
        /// "#112233") becomes "color: #112233;".
        /// </summary>
        public static string GetCssContent(KeyValuePair<string, string> pair)
        {
            return string.Format("{0}: {1};", pair.Key, pair.Value);
        }

        public CssAttributeHandler(string attributeName)
        {
            AttributeName = attributeName;
        }

        public override TextAttributeType AttributeType
        {
            get { return TextAttributeType.Css; }
        }

        public string AttributeName { get; set; }

        protected override KeyValuePair<string, string> AggregateValue(DependencyObject targetObject, TextSerializerContext context, DependencyProperty property, object value)
        {
            return new KeyValuePair<string, string>(AttributeName, ValueToString(value));
        }

        protected virtual string ValueToString(object value)
        {
            return value.ToString();
        }

        public override void ApplyFinalValue(DependencyObject targetObject, TextSerializerContext context, IEnumerable<KeyValuePair<string, string>> attributeContext)
        {
            // Pairs whose value is null are dropped, such as a brush that is not a
            // SolidColorBrush. The rest are joined with no separator, for example "color:
            // #112233;padding: 2px 3px 4px 1px;".
            context.Body.WriteAttributeString("style", string.Join("", attributeContext.Where(pair => pair.Value != null).Select(pair => GetCssContent(pair)).ToArray()));
        }
    }

    public class CssBrushAttributeHandler : CssAttributeHandler
    {
        public CssBrushAttributeHandler(string attributeName)
            : base(attributeName)
        {
        }

        protected override string ValueToString(object value)
        {
            // A null result makes ApplyFinalValue skip this declaration entirely, so other brush
            // kinds produce no CSS at all.
            var brush = value as SolidColorBrush;
            if (brush != null)
                return "#" + brush.Color.ToString().Substring(3);
            return null;
        }
    }

    public class CssThicknessAttributeHandler : CssAttributeHandler
    {
        public CssThicknessAttributeHandler(string attributeName)
            : base(attributeName)
        {
        }

        protected override string ValueToString(object value)
        {
            var thickness = (Thickness)value;
            // CSS expects top, right, bottom, left order. For example, new Thickness(1, 2, 3, 4)
            // sets Left=1, Top=2, Right=3, Bottom=4 and yields "2px 3px 4px 1px".
            return string.Format("{0}px {1}px {2}px {3}px", thickness.Top, thickness.Right, thickness.Bottom, thickness.Left);
        }
    }

    public class CssFontFamilyAttributeHandler : CssAttributeHandler
    {
        public CssFontFamilyAttributeHandler(string attributeName)
            : base(attributeName)
        {
        }

        protected override string ValueToString(object value)
        {
            // Removes a "./#" prefix from family names, so "./#Arial" becomes "Arial".
            return value.ToString().Replace("./#", "");
        }
    }
}
