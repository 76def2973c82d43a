/*
 * Chooses an item's style from a resource dictionary keyed by Type. It tries the item's runtime
 * type, then generic definitions and base classes, and uses a separate key for null items.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AlviVik.XAMLUtilities
{
    public class DictionaryStyleSelector : StyleSelector
    {
        public static ResourceKey NullTemplateKey = new ComponentResourceKey(typeof(DictionaryStyleSelector), 0);
        private static Type StopSearchValue = typeof(object);

        public Uri Source {
            get { return this.Dictionary.Source; }
            set { this.Dictionary = new ResourceDictionary {Source = value}; }
        }

        public ResourceDictionary Dictionary { get; set; }

        public override Style SelectStyle(object item, DependencyObject container) {
            if (item == null)
                return this.Dictionary[NullTemplateKey] as Style;

            var itemType = item.GetType();
            // The walk stops before object, so object itself is never looked up. Example: for
            // Foo<int> the lookups are Foo<int>, then Foo<>, then Foo<>'s base type, and so on up
            // the chain.
            while (itemType != StopSearchValue) {
                var style = this.Dictionary[itemType] as Style;
                if (style != null)
                    return style;

                if (itemType.IsGenericType && !itemType.IsGenericTypeDefinition)
                    itemType = itemType.GetGenericTypeDefinition();
                else
                    itemType = itemType.BaseType;
            }

            return null;
        }
    }
}
