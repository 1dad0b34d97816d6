/*
 * Code-behind that only loads the view's XAML layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Preferences
{
    public partial class BrowsingPreferencesView : UserControl
    {
        public BrowsingPreferencesView()
        {
            this.InitializeComponent();
        }
    }
}
