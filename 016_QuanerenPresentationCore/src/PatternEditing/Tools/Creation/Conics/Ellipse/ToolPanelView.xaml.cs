/*
 * Partial WPF view whose constructor only loads its markup-defined content via
 * InitializeComponent.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Conics.Ellipse {
	public partial class ToolPanelView {
		public ToolPanelView() {
			InitializeComponent();
		}
	}
}
