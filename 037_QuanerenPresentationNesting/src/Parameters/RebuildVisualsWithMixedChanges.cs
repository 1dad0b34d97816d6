/*
 * Carries the old copy visuals, both nests, the changed copies and a selection rule for rebuilding
 * a nest's visuals after a mix of changes. CreateCopyVisualWithSelection applies that rule to
 * decide whether a rebuilt copy visual starts selected.
 */
using System.Collections.ObjectModel;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Nesting.Parameters
{
   public class RebuildVisualsWithMixedChanges : Parameter
   {
      private readonly ReadOnlyCollection<Copy> _changedCopies;
      private readonly NewItemSelectionAction _selectionAction;

      public RebuildVisualsWithMixedChanges(
          VisualBuildingDependencies visualBuildingDependencies,
          CopyVisualDictionary oldCopyVisuals,
          Nest oldNest,
          Nest newNest,
          ReadOnlyCollection<Copy> changedCopies,
          NewItemSelectionAction selectionAction)
          : base(visualBuildingDependencies)
      {
         OldCopyVisuals = oldCopyVisuals;
         OldNest = oldNest ?? throw new System.ArgumentNullException("oldNest");
         NewNest = newNest ?? throw new System.ArgumentNullException("newNest");
         // Unlike the PersistentId checks in the other parameters, this asks the current nest
         // whether it references the new nest.
         IsCurrentNest = visualBuildingDependencies.CurrentNest.References(newNest);
         _changedCopies = changedCopies;
         _selectionAction = selectionAction;
      }

      public CopyVisualDictionary OldCopyVisuals { get; }
      public Nest OldNest { get; }
      public Nest NewNest { get; }
      public bool IsCurrentNest { get; }

      /// <summary>
      /// Except under SelectOnlyNew, a copy whose old visual was selected stays selected. Otherwise
      /// a copy is selected only under SelectNew or SelectOnlyNew, and only if it is among the
      /// changed copies. For example, under SelectOnlyNew an unchanged copy that was selected
      /// before comes back unselected.
      /// </summary>
      public bool CreateCopyVisualWithSelection(Copy copy)
      {
         if (_selectionAction != NewItemSelectionAction.SelectOnlyNew)
         {
            CopyVisual visual;
            if (OldCopyVisuals.TryGetValue(copy, out visual))
            {
               if (visual.IsSelected)
                  return true;
            }
         }
         return (_selectionAction == NewItemSelectionAction.SelectNew || _selectionAction == NewItemSelectionAction.SelectOnlyNew)
            && _changedCopies.Contains(copy);
      }
   }
}
