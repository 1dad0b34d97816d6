using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
	/// <summary>
	/// Interaction logic for BreakToolPanelView.xaml
	/// </summary>
	public partial class BreakToolPanelView : UserControl
	{
		/// <summary>
		/// Loads the controls declared in the paired XAML file; it must run before any named
		/// element is touched.
		/// </summary>
		public BreakToolPanelView()
		{
			InitializeComponent();
		}
	}
}
