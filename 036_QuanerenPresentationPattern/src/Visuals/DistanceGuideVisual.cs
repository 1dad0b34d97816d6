/*
 * Provides the distance guide as one circle centred on the guide's point with the stored Radius,
 * made lazily when GenerateEntities is enumerated.
 */
using System.Collections.Generic;

using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Pattern.Visuals
{
    public class DistanceGuideVisual : GuideVisual
    {
        /// <summary>
        /// Always passes GuideVisualProperty.Distance to the base.
        /// </summary>
        public DistanceGuideVisual(IEditor editor, Point2d point, double radius, IEnumerable<RenderDescription> renderDescriptions) : base(editor, GuideVisualProperty.Distance, point, renderDescriptions)
        {
            Radius = radius;
        }

        public double Radius { get; }

        public override IEnumerable<ContinuousEntity> GenerateEntities()
        {
            yield return MakeCircleEntity(Position, Radius);    
        }
    }
}
