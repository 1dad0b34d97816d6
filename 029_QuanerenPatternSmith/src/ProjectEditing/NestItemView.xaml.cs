using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing
{
	/// <summary>
	/// Interaction logic for NestItemView.xaml
	/// </summary>
	public partial class NestItemView : UserControl
	{
		/// <summary>
		/// The view's layout is defined entirely in its XAML file.
		/// </summary>
		public NestItemView()
		{
			InitializeComponent();
		}
		
	}
}
