/*
 * Handler for one text attribute type: it applies a value to a dependency property on a target
 * within a serializer context and returns an object, then applies a final value given all the
 * contexts.
 */
using System.Collections;

namespace AlviVik.XAMLUtilities
{
    public interface ITextAttributeHandler
    {
        object ApplyValue(System.Windows.DependencyObject targetObject, TextSerializerContext context, System.Windows.DependencyProperty property, object value);
        void ApplyFinalValue(System.Windows.DependencyObject targetObject, TextSerializerContext context, IEnumerable contexts);
        TextAttributeType AttributeType { get; }
    }
}
