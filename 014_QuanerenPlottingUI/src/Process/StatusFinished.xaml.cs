using System.Windows.Controls;

namespace Quaneren.Plotting.UI.Process
{
	/// <summary>
	/// Interaction logic for StatusFinished.xaml: the status shown once a job has finished.
	/// </summary>
	public partial class StatusFinished : UserControl
	{
		public StatusFinished()
		{
			InitializeComponent();
		}
	}
}
