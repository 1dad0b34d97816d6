using System.Windows.Controls;

namespace Quaneren.Common.UI.CallabexDiscovery.Screens
{
    /// <summary>
    /// The list of devices found by the <see cref="Detection"/> screen.
    /// </summary>
    public partial class DetectionView : UserControl
    {
        public DetectionView()
        {
            InitializeComponent();
        }
    }
}
