/*
 * Carries what is needed to rebuild the material visual after a nest change: the material visual,
 * copy and flaw dictionaries tied to the old nest, both nests, and whether the new nest is
 * current.
 */
using Quaneren.Core.Nesting;

namespace Quaneren.Presentation.Nesting.Parameters
{
   public class RebuildMaterialVisual : Parameter
   {
      public RebuildMaterialVisual(
          VisualBuildingDependencies visualBuildingDependencies,
          MaterialVisual materialVisual,
          FlawVisualDictionary flawVisuals,
          CopyVisualDictionary copyVisuals,
          Nest oldNest,
          Nest newNest)
          : base(visualBuildingDependencies)
      {
         MaterialVisual = materialVisual;
         // Dictionaries are rebuilt against the old nest, because they describe the visuals that
         // existed before the change.
         FlawVisuals = new FlawVisualDictionary(flawVisuals, oldNest);
         CopyVisuals = new CopyVisualDictionary(copyVisuals, oldNest);

         OldNest = oldNest ?? throw new System.ArgumentNullException("oldNest");
         NewNest = newNest ?? throw new System.ArgumentNullException("newNest");
         // Compared by PersistentId, so a replaced nest object with the same id as the current
         // nest is still treated as current.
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
