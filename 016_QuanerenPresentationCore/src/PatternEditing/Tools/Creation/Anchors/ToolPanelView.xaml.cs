using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Anchors
{
	/// <summary>
	/// Interaction logic for ToolPanelView.xaml
	/// </summary>
	public partial class ToolPanelView : UserControl
	{
		/// <summary>
		/// Builds the empty panel declared in the matching XAML; it holds no state of its own.
		/// </summary>
		public ToolPanelView()
		{
			InitializeComponent();
		}
	}
}
