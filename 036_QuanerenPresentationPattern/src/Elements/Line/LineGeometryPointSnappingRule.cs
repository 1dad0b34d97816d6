/*
 * Snapping rule for lines that returns every geometry point of the visual as impractical,
 * whichever point is passed in.
 */
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Elements.Line
{
  public class LineGeometryPointSnappingRule : GeometryPointSnappingRule
  {
    public LineGeometryPointSnappingRule(EntityVisual visual)
      : base(visual)
    {
    }

    public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
    {
      return Visual.GeometryPoints;
    }
  }
}
