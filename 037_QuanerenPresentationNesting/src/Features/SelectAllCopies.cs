/*
 * Selects every currently unselected copy as one undoable step. SelectAll snapshots the unselected
 * copies and passes them, with ToggleSelection and a report, to UndoRedoManager.Transition.
 * Toggling the same set a second time restores its earlier state.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Nesting.Actions;

namespace Quaneren.Presentation.Nesting.Features
{
   public sealed class SelectAllCopies : Feature
   {
      public SelectAllCopies(IEditor editor)
          : base(editor)
      {
      }

      /// <summary>
      /// Flips each copy's selection, then renders the canvas once and raises one selection-changed
      /// notification for the whole batch.
      /// </summary>
      private void ToggleSelection(ReadOnlyCollection<Copy> copies)
      {
         foreach (Copy copy in copies)
            CurrentCopies[copy].ToggleSelectionState();

         Canvas.Render();
         OnSelectedChanged();
      }

      public bool CanSelectAll()
      {
         // False when the editor is busy, there are no copies, or every copy is already selected.
         return IsIdle && CurrentCopies.Any() && CurrentCopies.Unselected.Any();
      }

      public void SelectAll()
      {
         ReadOnlyCollection<Copy> copies = CurrentCopies.Unselected.ToReadOnly();
         SelectAllCopiesReport report = new SelectAllCopiesReport(copies);

         UndoRedoManager.Transition(copies, ToggleSelection, report);
      }
   }
}
