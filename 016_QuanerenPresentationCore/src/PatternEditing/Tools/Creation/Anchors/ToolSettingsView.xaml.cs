using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Anchors
{
	/// <summary>
	/// Interaction logic for ToolSettingsView.xaml
	/// </summary>
	public partial class ToolSettingsView : UserControl
	{
		/// <summary>
		/// Builds the view from XAML; the shared group panel is filled from outside.
		/// </summary>
		public ToolSettingsView()
		{
            InitializeComponent();
		}
	}
}
