using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Bezier {
	/// <summary>
	/// Interaction logic for BezierElementView.xaml
	/// </summary>
	public partial class BezierElementView : UserControl {
		/// <summary>
		/// Code-behind for the XAML view; all state lives in the bound model.
		/// </summary>
		public BezierElementView() {
			InitializeComponent();
		}
	}
}
