/*
 * Splits one pattern into several patterns and swaps them in for the original as an undoable
 * replacement. If copies of the pattern are placed in any nest, the user must have nesting rights
 * and must confirm, and those copies are then removed first under their own report. Extraction
 * runs on a background task with a cancellable progress dialog. Cancellation, failure or an
 * exception ends the method with no replacement. Entities the extraction leaves over stay in a
 * pattern derived from the original.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Common.UI.Progress;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Patterns;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class ExtractPatterns : Feature
    {
        public ExtractPatterns(IEditor editor) : base(editor)
        {
        }

        /// <summary>
        /// Counts the copies in every nest whose source references the pattern. The count is also
        /// handed back so the removal report can state how many copies went.
        /// </summary>
        private bool PatternIsNested(Quaneren.Core.Pattern pattern, out int copyCount)
        {
            copyCount = ProjectDefinition.Project.Nests
                .SelectMany(nest => nest.Copies, (nest, copy) => new {nest, copy})
                .Where(a => a.copy.Source.References(pattern))
                .Select(a => a.copy).Count();

            return copyCount > 0;
        }

        public void Extract(Quaneren.Core.Pattern selectedPattern, Window owner)
        {
            if (selectedPattern == null)
                return;

            if (PatternIsNested(selectedPattern, out var copyCount))
            {
                if (!NestEditor.CanNestPatterns)
                {
                    UniformMessageBox.ShowInformation(Resources.ExtractPatternHasCopiesPermissionDenied);
                    return;
                }

                // Declining the confirmation returns before any copy is removed.
                if (UniformMessageBox.ShowConfirmation(Resources.ExtractPatternHasCopiesConfirmation,
                    MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    return;

                var patterns = new[] {selectedPattern};
                NestEditor.RemoveAllPatternCopies(patterns,
                    new RemovePatternCopiesReport(patterns, copyCount,
                        Resources.CopiesWereRemovedForPatternExtraction));
            }

            PatternExtractionResult extractionResult;

            try
            {
                var progressWindow = ProgressDialog.Create(owner, Resources.ExtractingPatterns);
                progressWindow.ProgressDialog.CancellationToken = new CancellationTokenSource();
                var cancelToken = progressWindow.ProgressDialog.CancellationToken.Token;

                // The same token goes to the extraction and to StartNew, so a cancel from the
                // dialog can stop the work or keep it from starting.
                var extractTask = Task.Factory.StartNew(() =>
                    PatternExtraction.ExtractPatterns(selectedPattern, cancelToken), cancelToken);

                //only show the window for long actions
                if (!extractTask.Wait(250))
                    progressWindow.ShowDialog(extractTask);

                // If the dialog closed before the task finished, or a cancel was requested, the
                // pattern is not replaced.
                if (!extractTask.IsCompleted || cancelToken.IsCancellationRequested)
                    return;

                extractionResult = extractTask.Result;

                if (!extractionResult.Success)
                    return;
            }
            catch
            {
                return;
            }

            var newPatterns = extractionResult.NewPatterns;
            var remainingEntities = extractionResult.RemainingEntities;

            // Leftover entities become a pattern built from the original that holds only those
            // entities.
            if (remainingEntities.Any())
                newPatterns.Add(selectedPattern.With(entities: remainingEntities).CenterEntities(true, false));

            var removePatternList = new ReadOnlyCollection<Quaneren.Core.Pattern>(new[] {selectedPattern});
            var addPatternList = new ReadOnlyCollection<Quaneren.Core.Pattern>(newPatterns);

            var report = new ExtractPatternsReport(selectedPattern);

            var data = new ReplacePatternsData(removePatternList, addPatternList,
                GeometryResourceGeneration.New);
            // The original is removed and the new patterns are added through the undo manager,
            // with freshly generated geometry resources.
            UndoRedoManager.DualAction(data, UndoReplacePatternsWithDiversity,
                ReplacePatternsWithDiversity, report);
        }
    }
}
