using System.Windows;

// The default styles of ImageToggleButton and HorizontalSplitImageButton are in Themes/Generic.xaml
// of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
