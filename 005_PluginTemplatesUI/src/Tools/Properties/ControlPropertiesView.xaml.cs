using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Properties;

/// <summary>
/// Interaction logic for ControlPropertiesView.xaml
/// </summary>
public partial class ControlPropertiesView : UserControl
{
    public ControlPropertiesView()
    {
        // Loads the XAML, stacking the variable picker above the properties view.
        InitializeComponent();
    }
}
