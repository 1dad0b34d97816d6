/*
 * Abstract base for snapping rules: each subclass is built around one EntityVisual, kept in
 * Visual, and for a given handle returns the handles it counts as impractical.
 */
using System.Collections.Generic;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.GeometryBuilders
{
    public abstract class GeometryHandleSnappingRule
    {
        protected EntityVisual Visual;

        protected GeometryHandleSnappingRule(EntityVisual visual)
        {
            Visual = visual;
        }

        public abstract IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle);
    }
}
