/*
 * Code-behind for the launcher view; the constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Coordinates
{
    public partial class ContextualLauncherView : UserControl
    {
        public ContextualLauncherView()
        {
            InitializeComponent();
        }
    }
}
