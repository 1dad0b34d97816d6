using System.Windows.Controls;

namespace Quaneren.MaterialLibrary.Server.Views {

	/// <summary>
	/// Interaction logic for TrayToolTipView.xaml
	/// </summary>
	public partial class TrayToolTipView : UserControl {

		#region Construction

		/// <summary>
		/// Loads TrayToolTipView.xaml; _sharedGroupPanel is private to this class and null until
		/// this call returns.
		/// </summary>
		public TrayToolTipView() {
			InitializeComponent();
		}

		#endregion
	}
}
