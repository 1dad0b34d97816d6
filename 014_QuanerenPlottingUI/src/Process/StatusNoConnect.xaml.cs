using System.Windows;
using System.Windows.Controls;


namespace Quaneren.Plotting.UI.Process
{
	/// <summary>
	/// Interaction logic for StatusNoConnect.xaml
	/// </summary>
	public partial class StatusNoConnect : UserControl
	{
		/// <summary>
		/// Which connection-failure state is shown is decided outside this class.
		/// </summary>
		public StatusNoConnect()
		{
			InitializeComponent();
		}
	}
}
