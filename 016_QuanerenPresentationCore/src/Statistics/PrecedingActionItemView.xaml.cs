/*
 * Code-behind for the view of one preceding action; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Statistics
{
    /// <summary>
    /// Interaction logic for PrecedingActionItemView.xaml
    /// </summary>
    public partial class PrecedingActionItemView : UserControl
    {
        public PrecedingActionItemView()
        {
            InitializeComponent();
        }
    }
}
