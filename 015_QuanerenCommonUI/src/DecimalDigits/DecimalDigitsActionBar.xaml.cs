using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Common.UI.DecimalDigits
{
	/// <summary>
	/// Represents digit option selections for a Patternsmith control. These components are added to a control's sub-action bar.
	/// </summary>
	public partial class DecimalDigitsActionBar : UserControl
	{
		#region Constructor

		/// <summary>
		/// Only loads the XAML layout; the digit options are defined there.
		/// </summary>
		public DecimalDigitsActionBar()
		{
			InitializeComponent();
		}

		#endregion

		/// <summary>
		/// Accepting closes the window that holds the bar with a true dialog result.
		/// </summary>
		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			Window.GetWindow(this).DialogResult = true;
		}
	}
}
