using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Anchors
{
	/// <inheritdoc />
	/// <summary>
	/// Interaction logic for ToolAnchorGeometry.xaml
	/// </summary>
	public partial class ToolAnchorGeometry : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ToolAnchorGeometry"/> class.
		/// </summary>
		public ToolAnchorGeometry()
		{
			// Builds the controls declared in the markup.
			InitializeComponent();
		}
	}
}
