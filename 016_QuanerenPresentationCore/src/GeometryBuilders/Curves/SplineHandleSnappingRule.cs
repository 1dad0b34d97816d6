/*
 * Snapping rule for spline visuals that marks the tested handle and its immediate neighbours in
 * the visual's handle list as impractical.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.GeometryBuilders.Curves
{
    public class SplineHandleSnappingRule : GeometryHandleSnappingRule
    {
        public SplineHandleSnappingRule(EntityVisual visual)
            : base(visual)
        {
        }

        public override IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle)
        {
            yield return handle;
            // IndexOf gives -1 for a handle not in the list, which skips the previous neighbour
            // and yields Handles[0] as the next; for an open spline's end handle, the next
            // neighbour is the trailing snap handle.
            int index = Visual.Handles.IndexOf(handle);
            int indexPrevious = index - 1;
            if (indexPrevious >= 0)
            {
                yield return Visual.Handles[indexPrevious];
            }
            int indexNext = index + 1;
            if (indexNext < Visual.Handles.Count)
            {
                yield return Visual.Handles[indexNext];
            }
        }
    }
}
