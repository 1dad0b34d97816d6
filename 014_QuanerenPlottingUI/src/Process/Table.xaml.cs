using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;



namespace Quaneren.Plotting.UI.Process
{
	/// <summary>
	/// Interaction logic for Table.xaml
	/// </summary>
	public partial class Table : UserControl
	{
		/// <summary>
		/// The shared group panel is private to the XAML and is not filled here.
		/// </summary>
		public Table()
		{
			InitializeComponent();
		}
	}
}
