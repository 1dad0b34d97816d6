/*
 * Code-behind for a user control whose load handler selects all text in the name box and gives it
 * focus, so typing replaces the current name.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking.Controls;

namespace Quaneren.PatternSmith.Toolbox.Properties
{
	public partial class CommonToolPropertiesView : UserControl
	{
		public CommonToolPropertiesView()
		{
			InitializeComponent();
		}

		private void CommonToolPropertiesView_OnLoaded(object sender, RoutedEventArgs e)
		{
			NameTextBox.SelectAll();
			NameTextBox.Focus();
		}
	}
}
