/*
 * Bundles a nest with its background, material, copy and flaw visuals for a visual change.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Editors.Imaging;

namespace Quaneren.Presentation.Nesting.Parameters
{
   public class ChangeVisuals : Parameter
   {
      public ChangeVisuals(VisualBuildingDependencies visualBuildingDependencies, Nest nest, BackgroundVisual backgroundVisual, MaterialVisual materialVisual, CopyVisualDictionary copyVisuals, FlawVisualDictionary flawVisuals)
          : base(visualBuildingDependencies)
      {
         Nest = nest;
         BackgroundVisual = backgroundVisual;
         MaterialVisual = materialVisual;
         // The copy and flaw dictionaries are built anew from the given ones together with the
         // nest. Changes made later to the caller's dictionaries therefore do not reach these
         // properties through the collection itself.
         CopyVisuals = new CopyVisualDictionary(copyVisuals, nest);
         FlawVisuals = new FlawVisualDictionary(flawVisuals, nest);
      }

      public Nest Nest { get; }
      public BackgroundVisual BackgroundVisual { get; }
      public MaterialVisual MaterialVisual { get; }
      public CopyVisualDictionary CopyVisuals { get; }
      public FlawVisualDictionary FlawVisuals { get; }
   }
}
