using System.Windows;

// The library's controls (PopupWindow, RtfDisplay, GridViewColumnsItem) find their default styles in Themes/Generic.xaml;
// there are no theme-specific dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
