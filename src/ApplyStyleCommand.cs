/*
 * Lets rich text carry a named style. Executing the command stamps a style resource key onto the
 * selected text through an inheritable attached property. That property's change callback then
 * copies the style's setters onto each content element as local values, after clearing the
 * previous style's setters. The static constructor registers the property in the internal text
 * schema so that selection formatting accepts it. Static field initializers run before that
 * constructor, so the property already exists when it is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace AlviVik.XAMLUtilities
{
	public class ApplyStyleCommand : CommandBase<RichTextEditField>
    {
        /// <summary>
        /// Registered with TextElement as owner and marked Inherits, so a key set on an outer
        /// element also reaches nested ones; null means no style.
        /// </summary>
        public static readonly DependencyProperty AppliedStyleKeyProperty = DependencyProperty.RegisterAttached(
            "AppliedStyleKey",
            typeof(string),
            typeof(TextElement),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, AppliedStyleKeyChanged));

        public static string GetAppliedStyleKey(DependencyObject obj)
        {
            return (string)obj.GetValue(AppliedStyleKeyProperty);
        }

        public static void SetAppliedStyleKey(DependencyObject obj, string value)
        {
            obj.SetValue(AppliedStyleKeyProperty, value);
        }

        private static void AppliedStyleKeyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkContentElement element = sender as FrameworkContentElement;

            if (element == null) return;

            // remove old style
            if (e.OldValue != null)
            {
                // FindResource searches from the element outward and throws when the key is
                // missing. Clearing the old style's properties removes their local values, so they
                // fall back to inherited or default ones before the new style is applied.
                Style oldStyle = element.FindResource(e.OldValue) as Style;
                foreach (Setter setter in GetSetters(oldStyle))
                {
                    element.ClearValue(setter.Property);
                }
            }

            // apply new style
            if (e.NewValue != null)
            {
                Style newStyle = element.FindResource(e.NewValue) as Style;
                foreach (Setter setter in GetSetters(newStyle))
                {
                    element.SetValue(setter.Property, setter.Value);
                }
            }
        }

        /// <summary>
        /// Gets the setters that should be applied for a style, considering inheritance. 
        /// </summary>
        /// <returns>An enumeration of setters.</returns>
        private static IEnumerable<Setter> GetSetters(Style style)
        {
            // The BasedOn chain is reversed before flattening, so setters come out in reversed
            // chain order and a later setter for the same property overwrites an earlier one in
            // the loops above; only plain Setter objects are kept.
            return (from s in
                        style.ToList(s => s.BasedOn).Reverse()
                    from setterBase in s.Setters
                    select setterBase).OfType<Setter>();
        }

        /// <summary>
        /// Backing field to <see cref="StyleKey"/>.
        /// </summary>
        private string _StyleKey;
        
        /// <summary>
        /// This is the style to apply to the text.
        /// </summary>
        public string StyleKey
        {
            get { return StyleKeyProperty.GetPropertyValue(this, ref this._StyleKey); }
            set { StyleKeyProperty.UpdatePropertyValue(this, ref this._StyleKey, value); }
        }

        #region Property Update Data Helpers

        /// <summary>PropertyDef for <see cref="StyleKey"/>.</summary>
        public static PropertyUpdatePropertyData StyleKeyProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ApplyStyleCommand), "StyleKey");
        
        #endregion // Property Update Data Helpers

        static ApplyStyleCommand()
        {
            // All Complex content elements inherit from TextElement
            Type textSchema = typeof(TextRange).Assembly.GetType("System.Windows.Documents.TextSchema");
            // Reflection writes the property into slot 0 of the internal inline property array,
            // replacing whatever entry held that slot.
            FieldInfo fi = textSchema.GetField("_inlineProperties", BindingFlags.NonPublic | BindingFlags.Static);
            object[] properties = fi.GetValue(null) as object[];
            properties[0] = AppliedStyleKeyProperty;
        }

        protected override void ExecuteOverride(RichTextEditField parameter)
        {
            RichTextBox target = parameter.HostingTextBox.Target;
            // An empty selection leaves the text untouched, but focus still returns to the box.
            if (!target.Selection.IsEmpty)
            {
                target.Selection.ApplyPropertyValue(AppliedStyleKeyProperty, this.StyleKey);
                RichTextEditField field = target.DataContext as RichTextEditField;
                field.UpdateValue();
            }

            target.Focus();
        }
    }
}
