/*
 * Asks before editing a pattern that has template data, and returns whether editing may go ahead.
 * A null pattern, one without template data, or a disabled warning setting returns true without
 * asking.
 */
using Quaneren.Core;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.PatternSmith.Properties;
using Quaneren.PatternSmith.Composition;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.PatternSmith.PatternEditing
{
  public static class TemplateEditingConfirmationDialog
  {
    public static bool Show(ProjectDocument document, Core.Pattern pattern)
    {
      if (pattern == null || document.ProjectDefinition.TemplatesDataSource.PatternHasAnyTemplatesData(document, pattern) == false)
      {
        return true;
      }

      if (AppSettings.Default.ShowEditTemplatePatternWarning == false)
      {
        return true;
      }

      var result = UniformMessageBox.ShowConfirmation(ApplicationContainer.Default.CurrentWindow, Properties.Resources.EditTemplatePatternConfirmation, out var doNotAskAgain, System.Windows.MessageBoxButton.YesNo);
      // Ticking do-not-ask-again turns the warning off for later calls, whatever answer was given.
      AppSettings.Default.ShowEditTemplatePatternWarning = !doNotAskAgain;

      return result == System.Windows.MessageBoxResult.Yes;
    }
  }
}
