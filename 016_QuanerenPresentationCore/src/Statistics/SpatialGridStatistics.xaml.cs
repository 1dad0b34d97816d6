using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Statistics
{
	/// <summary>
	/// Interaction logic for SpatialGridStatistics.xaml
	/// </summary>
	public partial class SpatialGridStatistics : UserControl
	{
		public SpatialGridStatistics()
		{
			InitializeComponent();
		}
	}
}
