/*
 * Carries what is needed to rebuild flaw visuals when a nest changes: the material visual, copy
 * and flaw dictionaries tied to the old nest, both nests, and whether the new nest is current.
 */
using Quaneren.Core.Nesting;

namespace Quaneren.Presentation.Nesting.Parameters
{
   public class RebuildFlawVisuals : Parameter
   {
      public RebuildFlawVisuals(
          VisualBuildingDependencies visualBuildingDependencies,
          MaterialVisual materialVisual,
          FlawVisualDictionary flawVisuals,
          CopyVisualDictionary copyVisuals,
          Nest oldNest,
          Nest newNest)
          : base(visualBuildingDependencies)
      {
         MaterialVisual = materialVisual;
         // Both dictionaries are rebuilt with the old nest, matching the visuals as they stood
         // before the change.
         FlawVisuals = new FlawVisualDictionary(flawVisuals, oldNest);
         CopyVisuals = new CopyVisualDictionary(copyVisuals, oldNest);

         OldNest = oldNest ?? throw new System.ArgumentNullException("oldNest");
         NewNest = newNest ?? throw new System.ArgumentNullException("newNest");
         // Current-nest status is decided by PersistentId equality, not by reference. A new nest
         // object that keeps the current nest's id therefore still counts as current.
         IsCurrentNest = newNest.PersistentId.Equals(visualBuildingDependencies.CurrentNest.PersistentId);
      }

      public MaterialVisual MaterialVisual { get; }
      public FlawVisualDictionary FlawVisuals { get; }
      public CopyVisualDictionary CopyVisuals { get; }
      public Nest OldNest { get; }
      public Nest NewNest { get; }
      public bool IsCurrentNest { get; }
   }
}
