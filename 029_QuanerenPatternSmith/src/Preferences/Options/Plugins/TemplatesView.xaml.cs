/*
 * Code-behind that only loads the control's XAML markup and adds no logic.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences.Options.Plugins
{
    public partial class TemplatesView : UserControl
    {
        public TemplatesView()
        {
            InitializeComponent();
        }
    }
}
