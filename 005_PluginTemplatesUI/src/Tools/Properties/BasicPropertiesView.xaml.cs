using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Properties;

/// <summary>
/// Interaction logic for BasicPropertiesView.xaml
/// </summary>
public partial class BasicPropertiesView : UserControl
{
    public BasicPropertiesView()
    {
        // Loads the XAML; the value box writes back only when it loses focus.
        InitializeComponent();
    }
}
