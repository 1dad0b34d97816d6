using System.Windows.Controls;

namespace Quaneren.MaterialLibrary.Server.Views {

	/// <summary>
	/// Interaction logic for TrayPopupView.xaml
	/// </summary>
	public partial class TrayPopupView : UserControl {
		#region Construction

		/// <summary>
		/// Loads TrayPopupView.xaml; the private _sharedGroupPanel field stays null until this call
		/// returns.
		/// </summary>
		public TrayPopupView() {
			InitializeComponent();
		}

		#endregion
	}
}
