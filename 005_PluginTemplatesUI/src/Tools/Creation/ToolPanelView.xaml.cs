using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Creation
{
	/// <summary>
	/// Interaction logic for ToolPanelView.xaml
	/// </summary>
	public partial class ToolPanelView : UserControl
	{
		public ToolPanelView()
		{
			InitializeComponent();
		}
	}
}
