/*
 * Code-behind for a WPF user control whose only logic is loading its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Quaneren.MaterialLibrary.Server.Views {

	/// <summary>
	/// Interaction logic for SecurityUserItemView.xaml
	/// </summary>
	public partial class SecurityUserItemView : UserControl {

		#region Construction

		public SecurityUserItemView() {
			// Builds the control's elements from its XAML markup; without this call the control
			// shows nothing.
			InitializeComponent();
		}

		#endregion
	}
}
