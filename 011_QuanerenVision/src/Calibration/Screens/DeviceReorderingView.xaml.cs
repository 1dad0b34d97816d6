/*
 * Code-behind for a XAML user control; its constructor only calls InitializeComponent to build the
 * markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;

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
