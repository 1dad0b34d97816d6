/*
 * Routes entities to composite render builders. Only BarcodeEntity is recognised, and it goes to
 * BarcodeBuilder.Make; both Get overloads return null for anything else, and IsSupported reports
 * the same split. One overload builds through an IVisualBuilder. The other builds from a tool map,
 * transform and brush index and passes two further true flags.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering.Builders
{
    public static class CompositeBuilders
    {
        public static bool IsSupported(Entity entity)
        {
            switch (entity)
            {
                case BarcodeEntity _: return true;
                default: return false;
            }
        }

        public static IEnumerable<RenderDescription> Get(IVisualBuilder builder, Entity entity, int zOrder = 0,
            float opacity = 1f)
        {
            switch (entity)
            {
                case BarcodeEntity barcode: return BarcodeBuilder.Make(builder, barcode, zOrder, opacity);
                default: return null;
            }
        }

        public static IEnumerable<RenderDescription> Get(Entity entity, ToolMap toolMap, Matrix3x2 transform, int brushIndex,
            int zOrder = 0, float opacity = 1f)
        {
            switch (entity)
            {
                case BarcodeEntity barcode:
                    return BarcodeBuilder.Make(barcode, toolMap, transform, brushIndex, zOrder, opacity,
                        true, true);
                default: return null;
            }
        }
    }
}
