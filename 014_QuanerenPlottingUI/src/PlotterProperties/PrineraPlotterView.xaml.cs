/*
 * Code-behind for the plotter view; only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Quaneren.Plotting.UI.PlotterProperties
{
	public partial class QuanerenPlotterView : UserControl
	{
		public QuanerenPlotterView()
		{
			InitializeComponent();
		}
	}
}
