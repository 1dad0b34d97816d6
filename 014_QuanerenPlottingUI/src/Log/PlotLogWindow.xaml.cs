/*
 * Code-behind of the plot log window; PlotLogDialog is its data context, and the close button
 * closes it.
 */
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Plotting.UI.Log
{
	/// <summary>
	/// Interaction logic for PlotLogWindow.xaml
	/// </summary>
	public partial class PlotLogWindow : UniformWindow
	{
		public PlotLogWindow()
		{
			InitializeComponent();
		}

		private void CloseButton_OnClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
