using System.Windows;
using System.Windows.Controls;
using Quaneren.Common.UI.DragDrop;

namespace Quaneren.Vision.Calibration.Screens
{
    public partial class DeviceReorderingView : UserControl
    {
        public DeviceReorderingView()
        {
            InitializeComponent();
        }
    }
}
