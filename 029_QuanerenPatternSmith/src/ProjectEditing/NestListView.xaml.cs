using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing
{
	/// <summary>
	/// Interaction logic for NestListView.xaml
	/// </summary>
	public partial class NestListView : UserControl
	{
		/// <summary>
		/// The view's layout is defined entirely in its XAML file.
		/// </summary>
		public NestListView()
		{
			InitializeComponent();
		}
	}
}
