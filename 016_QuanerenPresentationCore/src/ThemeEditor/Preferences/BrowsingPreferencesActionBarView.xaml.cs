using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Preferences
{
    public partial class BrowsingPreferencesActionBarView : UserControl
    {
        public BrowsingPreferencesActionBarView()
        {
            // Loads the XAML-defined content.
            this.InitializeComponent();
        }
    }
}
