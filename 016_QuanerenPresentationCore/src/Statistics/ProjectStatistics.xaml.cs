using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Statistics
{
	/// <summary>
	/// Interaction logic for ProjectStatistics.xaml
	/// </summary>
	public partial class ProjectStatistics : UserControl
	{
		public ProjectStatistics()
		{
			InitializeComponent();
		}
	}
}
