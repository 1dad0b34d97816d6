/*
 * Highlights copies of the current nest reported as overlapping, with the nest's obstructions and
 * bounds in the nesting arguments. The flow matches the out-of-bounds view: repaint all
 * perimeters, find the offending copies and give them the overlap brush as override deselection
 * brush. It then runs after-build events and renders.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using System.Collections.Generic;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Nesting.Features
{
    public class ShowCopiesOverlapping : Feature, IPostBuildEventOperation
    {
        public ShowCopiesOverlapping(IEditor editor) : base(editor)
        {
        }

        private List<Copy> GetCopiesOverlapping()
        {
            var nest = ProjectDefinition.Project.CurrentNest;
            // Obstructions are collected for the nest with an empty copy array argument and passed
            // in the nesting arguments along with the bounds.
            var obstructions = GetNestingObstructions(nest, new Copy[0]);
            var nestBounds = GetNestBoundsWithEdgeSpacing();

            return NestHelpers.GetOverlappingCopies(new NestingArguments(nest.Copies, obstructions, nestBounds, nest.HidePerimeter, 0));
        }

        public bool HasCopiesOverlapping()
        {
            return GetCopiesOverlapping().Count > 0;
        }

        private void FindCopies()
        {
            CurrentCopies.ForEach(i => i.Value.BrushPerimeterWithCurrentState());

            var copiesOverlapping = GetCopiesOverlapping();
            if (copiesOverlapping.Count == 0)
            {
                // If no copy overlaps, all overrides are reset to -1 and nothing is rendered.
                CurrentCopies.ForEach(i => i.Value.OverrideDeselectionBrushIndex = -1);
                return;
            }

            foreach (var copy in copiesOverlapping)
            {
                CurrentCopies[copy].OverrideDeselectionBrushIndex = Brushes.Common[ProjectBrush.CopyOverlapping];
                CurrentCopies[copy].BrushPerimeterWithCurrentState();
            }

            ExecuteAfterBuildEvents(this);
            Canvas.Render();
        }

        public void Show()
        {
            DeselectAllCopies();
            FindCopies();
        }

        /// <summary>
        /// Called as an IPostBuildEventOperation; unlike Show, it leaves the current selection
        /// alone.
        /// </summary>
        public void RunPostOperation()
        {
            FindCopies();
        }
    }
}
