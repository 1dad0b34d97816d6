/*
 * Carries a nest for which visuals are to be built, plus whether it is the editor's current nest.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting;

namespace Quaneren.Presentation.Nesting.Parameters
{
   public class BuildVisualsForNewNest : Parameter
   {
      public BuildVisualsForNewNest(VisualBuildingDependencies visualBuildingDependencies, Nest nest)
          : base(visualBuildingDependencies)
      {
         Nest = nest;
         // The flag is worked out once, here, by reference against the dependencies' current nest.
         IsCurrentNest = nest.References(visualBuildingDependencies.CurrentNest);
      }

      public Nest Nest { get; }
      public bool IsCurrentNest { get; }
   }
}
