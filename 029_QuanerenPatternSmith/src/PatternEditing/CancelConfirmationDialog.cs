/*
 * Asks whether pending pattern edits may be discarded and returns true when cancelling may go
 * ahead. It does not ask when the confirmation setting is off or the undo manager counts no data
 * model changes; otherwise it returns true only on a Yes answer.
 */
using System.Windows;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.PatternSmith.PatternEditing
{
	public static class CancelConfirmationDialog
	{
		public static bool Show(Window ownerWindow, Manager manager)
		{
			if (!AppSettings.Default.ShowPatternEditorCancelConfirmation)
			{
				return true;
			}

			if (manager.DataModelChangeCount == 0)
			{
				return true;
			}

			MessageBoxResult result = UniformMessageBox.ShowConfirmation(ownerWindow,
				Resources.CancelPatternChanges,
				out bool showAgainSelection, MessageBoxButton.YesNo);

			// The prompt's checkbox value is stored negated and saved every time the prompt
			// appears, so a true selection turns later prompts off.
			AppSettings.Default.ShowPatternEditorCancelConfirmation = !showAgainSelection;
			AppSettings.Default.Save();

			return result == MessageBoxResult.Yes;
		}
	}
}
