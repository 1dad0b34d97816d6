using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Plotting.UI.Process
{
	/// <summary>
	/// Interaction logic for Speeds.xaml
	/// </summary>
	public partial class Speeds : UserControl
	{
		/// <summary>
		/// The shared group panel is private to the XAML and is not filled here.
		/// </summary>
		public Speeds()
		{
			InitializeComponent();
		}
	}
}
