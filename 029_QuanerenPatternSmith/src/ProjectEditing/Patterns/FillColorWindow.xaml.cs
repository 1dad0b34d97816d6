/*
 * Dialog code-behind; OK sets DialogResult to true, which closes a window opened with ShowDialog.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
	public partial class FillColorWindow : UniformWindow
	{
		public FillColorWindow()
		{
			InitializeComponent();
		}

		private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
