using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Statistics
{
	/// <summary>
	/// Interaction logic for RenderingCanvasStatistics.xaml
	/// </summary>
	public partial class RenderingCanvasStatistics : UserControl
	{
		public RenderingCanvasStatistics()
		{
			InitializeComponent();
		}
	}
}
