using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Notches
{
    /// <summary>
    /// Interaction logic for PositionsToolTip.xaml.
    /// </summary>
    public partial class PositionsToolTip : UserControl
    {
        public PositionsToolTip()
        {
            InitializeComponent();
        }
    }   // End of PositionsToolTip Class
}
