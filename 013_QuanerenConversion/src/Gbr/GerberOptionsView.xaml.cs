/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Quaneren.Conversion.Gbr {
	public partial class GerberOptionsView : UserControl {
		public GerberOptionsView() {
			InitializeComponent();
		}
	}
}
