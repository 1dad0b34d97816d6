/*
 * Code-behind for a WPF panel view whose constructor only loads the content defined in its XAML.
 */
using System.Windows.Automation;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public partial class ArcCreationToolPanelView
    {
        public ArcCreationToolPanelView()
        {
            InitializeComponent();
        }
    }
}
