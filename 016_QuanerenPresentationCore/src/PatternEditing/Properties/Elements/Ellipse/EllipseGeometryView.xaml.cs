using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Ellipse {
	/// <summary>
	/// Interaction logic for EllipseGeometryView.xaml
	/// </summary>
	public partial class EllipseGeometryView : UserControl {
		/// <summary>
		/// Code-behind for the XAML view; all state lives in the bound model.
		/// </summary>
		public EllipseGeometryView() {
			InitializeComponent();
		}
	}
}
