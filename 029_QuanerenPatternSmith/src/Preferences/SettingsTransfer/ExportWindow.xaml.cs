using Quaneren.Presentation.Core.Controls;
using System.Windows;

namespace Quaneren.PatternSmith.Preferences.SettingsTransfer
{
	/// <summary>
	/// Lets the user choose which settings go into an exported settings archive.
	/// </summary>
	public partial class ExportWindow : UniformWindow
	{
		public ExportWindow()
		{
			InitializeComponent();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
