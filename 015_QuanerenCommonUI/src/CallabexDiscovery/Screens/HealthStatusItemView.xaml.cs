/*
 * Code-behind for a health status item view; it only loads its XAML layout.
 */
using System.Windows.Controls;
using GalaSoft.MvvmLight;

namespace Quaneren.Common.UI.CallabexDiscovery.Screens
{
    public partial class HealthStatusItemView : UserControl
    {
        public HealthStatusItemView()
        {
            InitializeComponent();
        }
    }
}
