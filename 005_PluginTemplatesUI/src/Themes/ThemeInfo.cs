using System.Windows;

// The templates editor's default style (its control template) and the implicit view templates sit
// in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
