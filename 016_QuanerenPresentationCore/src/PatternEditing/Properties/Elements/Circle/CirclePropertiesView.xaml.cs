using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Circle {
	/// <summary>
	/// Interaction logic for CirclePropertiesView.xaml
	/// </summary>
	public partial class CirclePropertiesView : UserControl {
		/// <summary>
		/// Code-behind for the XAML view; all state lives in the bound model.
		/// </summary>
		public CirclePropertiesView() {
			InitializeComponent();
		}
	}
}
