/*
 * Code-behind for the mount points view; only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Quaneren.Plotting.UI.PlotterProperties
{
	public partial class MountPointsView : UserControl
	{
		public MountPointsView()
		{
			InitializeComponent();
		}
	}
}
