using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Statistics
{
	/// <summary>
	/// Interaction logic for PatternStatistics.xaml
	/// </summary>
	public partial class PatternStatistics : UserControl
	{
		public PatternStatistics()
		{
			InitializeComponent();
		}
	}
}
