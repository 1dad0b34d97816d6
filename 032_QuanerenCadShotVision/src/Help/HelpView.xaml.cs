using System.Windows.Controls;

namespace Quaneren.CadShotVision.Help
{
    /// <summary>
    /// Interaction logic for HelpView.xaml
    /// </summary>
    public partial class HelpView : UserControl
    {
        /// <summary>
        /// Code-behind for the help view.
        /// </summary>
        public HelpView()
        {
            InitializeComponent();
        }
    }
}
