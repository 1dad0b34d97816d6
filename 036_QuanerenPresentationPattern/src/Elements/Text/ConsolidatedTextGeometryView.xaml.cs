/*
 * Code-behind for the consolidated text geometry view; its constructor only loads the XAML-defined
 * controls through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    /// <summary>
    /// Interaction logic for ConsolidatedTextGeometryView.xaml
    /// </summary>
    public partial class ConsolidatedTextGeometryView : UserControl
    {
        public ConsolidatedTextGeometryView ()
        {
            InitializeComponent ();
        }
    }
}
