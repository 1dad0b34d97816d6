/*
 * Code-behind for a window whose constructor only loads its XAML.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Preferences
{
    public partial class BrowsingPreferencesWindow : UniformWindow
    {
        public BrowsingPreferencesWindow()
        {
            InitializeComponent();
        }
    }
}
