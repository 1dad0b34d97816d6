using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Circle {
	/// <summary>
	/// Interaction logic for CircleGeometryView.xaml
	/// </summary>
	public partial class CircleGeometryView : UserControl {
		/// <summary>
		/// Code-behind for the XAML view; all state lives in the bound model.
		/// </summary>
		public CircleGeometryView() {
			InitializeComponent();
		}
	}
}
