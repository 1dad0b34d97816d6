/*
 * Snapping rule for barcode visuals that returns all of the visual's handles as impractical,
 * whichever handle is passed in.
 */
using Quaneren.Presentation.Core.VisualModel;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.GeometryBuilders.Texts
{
    public class BarcodeHandleSnappingRule : GeometryHandleSnappingRule
    {
        public BarcodeHandleSnappingRule(EntityVisual visual) : base(visual)
        {
        }

        public override IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle)
        {
            return Visual.Handles;
        }
    }
}
