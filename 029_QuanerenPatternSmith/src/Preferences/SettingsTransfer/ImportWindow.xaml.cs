using Quaneren.PatternSmith.Composition;
using Quaneren.Presentation.Core.Controls;
using System.Windows;
using System.Windows.Controls;
using Unity;

namespace Quaneren.PatternSmith.Preferences.SettingsTransfer
{
	/// <summary>
	/// Interaction logic for ImportWindow.xaml
	/// </summary>
	public partial class ImportWindow : UniformWindow
	{
		/// <summary>
		///     Initializes this class and all its components.
		/// </summary>
		public ImportWindow()
		{
			// The window style sets a fixed width, no resizing, and Escape disabled, so the user
			// can only close the window through its own buttons.
			InitializeComponent();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
