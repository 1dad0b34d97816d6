/*
 * Code-behind for the mat info view; it only builds the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Vision.Calibration.Screens
{
    /// <summary>
    /// Interaction logic for MatInfoView.xaml
    /// </summary>
    public partial class MatInfoView : UserControl
    {
        public MatInfoView()
        {
            InitializeComponent();
        }
    }
}
