/*
 * Chooses a DataTemplate from a resource dictionary by trying, in order: a key for null items, the
 * item itself as a ResourceKey, ViewKey entries that match a view model's ViewID, DataTemplateKeys
 * along the class chain, the same for the interfaces, and finally a default key. The first lookup
 * that yields a DataTemplate wins.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections;

namespace AlviVik.XAMLUtilities
{
    public class DictionaryTemplateSelector : DataTemplateSelector
    {
        public static ResourceKey NullTemplateKey = new ComponentResourceKey(typeof(DictionaryTemplateSelector), 0);
        public static ResourceKey DefaultTemplateKey = new ComponentResourceKey(typeof(DictionaryTemplateSelector), 1);
        private static Type StopSearchValue = typeof(object);

        public Uri Source {
            get { return this.Dictionary.Source; }
            set { this.Dictionary = new ResourceDictionary {Source = value}; }
        }

        public ResourceDictionary Dictionary { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item == null)
                return this.Dictionary[NullTemplateKey] as DataTemplate;

            var key = item as ResourceKey;
            if (key != null)
                return this.Dictionary[key] as DataTemplate;

            var viewModel = item as IViewModel;
            // Scans every dictionary entry. Among ViewKeys that equal the key built from the view
            // model, it keeps the one with the most Keys, and on a tie the first one found stays.
            // Example: matches with 1 and 3 keys pick the 3-key entry.
            if (viewModel != null && viewModel.ViewID != null) {
                var viewKey = new ViewKey(viewModel);
                ViewKey foundKey = null;
                DataTemplate foundTemplate = null;
                foreach (DictionaryEntry entry in this.Dictionary) {
                    var entryKey = entry.Key as ViewKey;
                    if (entryKey != null && entryKey.Equals(viewKey))
                        if (foundKey == null || foundKey.Keys.Length < entryKey.Keys.Length) {
                            foundKey = entryKey;
                            foundTemplate = entry.Value as DataTemplate;
                        }
                }
                if (foundTemplate != null)
                    return foundTemplate;
            }

            var itemType = item.GetType();
            // Same walk as the style selector, but each lookup wraps the type in a
            // DataTemplateKey, so templates keyed by DataType are found; object is never looked
            // up.
            while (itemType != StopSearchValue) {
                DataTemplate template = this.Dictionary[new DataTemplateKey(itemType)] as DataTemplate;
                if (template != null)
                    return template;

                if (itemType.IsGenericType && !itemType.IsGenericTypeDefinition)
                    itemType = itemType.GetGenericTypeDefinition();
                else
                    itemType = itemType.BaseType;
            }

            // Interfaces are tried only after the whole class chain fails, and each closed generic
            // interface is also tried as its generic definition, e.g. IList<int> and then IList<>.
            var interfaceTypes = item.GetType().GetInterfaces();
            foreach (var type in interfaceTypes) {
                DataTemplate dataTemplate = this.Dictionary[new DataTemplateKey(type)] as DataTemplate;
                if (dataTemplate != null)
                    return dataTemplate;
                if (type.IsGenericType && !type.IsGenericTypeDefinition) {
                    dataTemplate = this.Dictionary[new DataTemplateKey(type.GetGenericTypeDefinition())] as DataTemplate;
                    if (dataTemplate != null)
                        return dataTemplate;
                }
            }

            return this.Dictionary[DefaultTemplateKey] as DataTemplate;
        }
    }
}
