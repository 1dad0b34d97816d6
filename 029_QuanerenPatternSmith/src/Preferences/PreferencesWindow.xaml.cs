using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.Preferences
{
	/// <summary>
	/// Interaction logic for PreferencesWindow.xaml. OK closes with a true result (PreferencesDialog then
	/// saves the settings); Cancel or closing the window gives false/null (the settings are reloaded).
	/// </summary>
	public partial class PreferencesWindow : UniformWindow
	{
		public PreferencesWindow()
		{
			InitializeComponent();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
