/*
 * Asks the user to confirm saving pattern edits. It returns true at once when the confirmation
 * setting is off, and otherwise only on Yes; the prompt's checkbox value is stored negated and
 * saved each time, so a true selection turns the prompt off.
 */
using System.Windows;
using Quaneren.Presentation.Core;

namespace Quaneren.PatternSmith.PatternEditing
{
	public static class SaveChangesConfirmationDialog
	{
		public static bool Show(Window ownerWindow)
		{
			if (!AppSettings.Default.ShowPatternEditorSaveChangesConfirmation)
			{
				return true;
			}

			MessageBoxResult result = UniformMessageBox.ShowConfirmation(ownerWindow,
				Properties.Resources.SaveConfirmationText,
				out bool showAgainSelection, MessageBoxButton.YesNo);

			AppSettings.Default.ShowPatternEditorSaveChangesConfirmation = !showAgainSelection;
			AppSettings.Default.Save();

			return result == MessageBoxResult.Yes;
		}
	}
}
