// Stand-in for the Actipro WPF controls (Ribbon, Docking, Themes), which no registry serves: maps
// the Actipro XAML namespaces the views use (ribbon:, docking:) to the stand-in types.
using System.Windows.Markup;

[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ribbon")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon.Controls")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives")]
[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/docking", "docking")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]
