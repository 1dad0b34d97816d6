/*
 * Code-behind for the finish-detection view; it only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;

namespace Quaneren.Common.UI.CallabexDiscovery.Screens
{
    public partial class FinishDetectionView : UserControl
    {
        public FinishDetectionView()
        {
            this.InitializeComponent();
        }
    }
}
