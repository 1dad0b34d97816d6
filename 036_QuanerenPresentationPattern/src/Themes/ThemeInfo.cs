using System.Windows;

// The default style of the pattern editor (its control template) is in Themes/Generic.xaml of
// this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
