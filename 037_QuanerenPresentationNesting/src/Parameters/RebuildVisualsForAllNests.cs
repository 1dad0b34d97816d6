/*
 * Carries the old and new nest lists and the nest that is to become current, for rebuilding
 * visuals across every nest. The lists are kept exactly as passed, without copying.
 */
using System.Collections.Generic;
using Quaneren.Core.Nesting;

namespace Quaneren.Presentation.Nesting.Parameters
{
   public class RebuildVisualsForAllNests : Parameter
   {
      public RebuildVisualsForAllNests(
          VisualBuildingDependencies visualBuildingDependencies,
          IReadOnlyList<Nest> oldNests,
          IReadOnlyList<Nest> newNests,
          Nest newCurrentNest)
          : base(visualBuildingDependencies)
      {
         OldNests = oldNests;
         NewNests = newNests;
         NewCurrentNest = newCurrentNest;
      }

      public IReadOnlyList<Nest> OldNests { get; }
      public IReadOnlyList<Nest> NewNests { get; }
      public Nest NewCurrentNest { get; }
   }
}
