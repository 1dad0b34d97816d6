/*
 * Code-behind for the new-pattern window; once loaded, it moves keyboard focus to the pattern name
 * box.
 */
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.PatternEditing
{
	public partial class NewPatternWindow : UniformWindow
	{
		public NewPatternWindow()
		{
			InitializeComponent();
		}

		private void NewPatternWindow_OnLoaded(object sender, RoutedEventArgs e)
		{
			PatternNameTextBox.Focus();
		}
	}
}
