/*
 * Highlights copies of the current nest that extend past the nest bounds with edge spacing. Show
 * first deselects all copies; both Show and the post-build hook RunPostOperation then repaint
 * every copy's perimeter and detect out-of-bounds copies. Those copies get an override deselection
 * brush, after which after-build events run and the canvas renders.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Nesting.Features
{
    public class ShowCopiesOutOfBounds : Feature, IPostBuildEventOperation
    {
        public ShowCopiesOutOfBounds(IEditor editor) : base(editor)
        {
        }

        private List<Copy> GetCopiesOutOfBounds()
        {
            var nest = ProjectDefinition.Project.CurrentNest;

            var bounds = GetNestBoundsWithEdgeSpacing();

            // No obstructions are passed, so only the bounds decide which copies count as out of
            // bounds.
            var arguments = new NestingArguments(nest.Copies, new List<Obstruction>(), bounds, nest.HidePerimeter, 0);
            return NestHelpers.GetOutOfBounds(nest, arguments).ToList();
        }

        public bool HasCopiesOutOfBounds()
        {
            return GetCopiesOutOfBounds().Count > 0;
        }

        private void FindCopies()
        {
            CurrentCopies.ForEach(i => i.Value.BrushPerimeterWithCurrentState());

            var copiesOutOfBounds = GetCopiesOutOfBounds();
            if (copiesOutOfBounds.Count == 0)
            {
                // With nothing out of bounds, every override is cleared to -1 and the method
                // returns without rendering.
                CurrentCopies.ForEach(i => i.Value.OverrideDeselectionBrushIndex = -1);
                return;
            }

            foreach (var copy in copiesOutOfBounds)
            {
                CurrentCopies[copy].OverrideDeselectionBrushIndex = Brushes.Common[ProjectBrush.CopyOutOfBounds];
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

        public void RunPostOperation()
        {
            FindCopies();
        }
    }
}
