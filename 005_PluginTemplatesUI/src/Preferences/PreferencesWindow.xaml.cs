/*
 * Code-behind that builds the preferences window from its XAML layout.
 */
using Quaneren.Presentation.Core.Controls;

namespace Plugin.Templates.UI.Preferences
{
    public partial class PreferencesWindow : UniformWindow
    {
        public PreferencesWindow()
        {
            InitializeComponent();
        }
    }
}
