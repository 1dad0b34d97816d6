using System.Windows.Controls;

namespace Quaneren.CadShotVision.Help
{
    /// <summary>
    /// Interaction logic for SupportView.xaml
    /// </summary>
    public partial class SupportView : UserControl
    {
        /// <summary>
        /// Code-behind for the support view.
        /// </summary>
        public SupportView()
        {
            InitializeComponent();
        }
    }
}
