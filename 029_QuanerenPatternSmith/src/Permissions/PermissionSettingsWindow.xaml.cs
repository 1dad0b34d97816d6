/*
 * Code-behind for the permission settings window; its OK click handler sets DialogResult to true,
 * which closes the modal window and makes ShowDialog return true.
 */
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.Permissions
{
	public partial class PermissionSettingsWindow : UniformWindow
	{
		public PermissionSettingsWindow() => InitializeComponent();

		private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e) => DialogResult = true;
	}
}
