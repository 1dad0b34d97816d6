using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Anchors
{
	/// <inheritdoc />
	/// <summary>
	/// Interaction logic for ToolAnchorSettings.xaml
	/// </summary>
	public partial class ToolAnchorSettings : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ToolAnchorSettings"/> class.
		/// </summary>
		public ToolAnchorSettings()
		{
			// Builds the controls declared in the markup.
			InitializeComponent();
		}
	}
}
