/*
 * For a dragged polyline point, the override of GetImpracticalInteractivePoints returns that point
 * plus up to two neighbours on each side, taken from the visual's GeometryPoints list.
 * GetNeighboringGeometryPoints yields the nearer neighbour first and then the farther one. It
 * stops at the first index that the bound check rejects, so a farther neighbour is never returned
 * without the nearer one.
 */
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Elements.Poly
{
    public class PolyGeometryPointSnappingRule : GeometryPointSnappingRule
    {
        public PolyGeometryPointSnappingRule(EntityVisual visual) : base(visual)
        {
        }

        /// <summary>
        /// Only index2 can fail after index1 has passed, because index2 lies one step further out.
        /// Checking index1 first lets the method stop early.
        /// </summary>
        private IEnumerable<IInteractivePoint> GetNeighboringGeometryPoints(int index1, int index2,
            System.Func<int, bool> comparer)
        {
            if (!comparer(index1))
            {
                yield break;
            }

            yield return Visual.GeometryPoints[index1];

            if (!comparer(index2))
            {
                yield break;
            }

            yield return Visual.GeometryPoints[index2];
        }

        /// <summary>
        /// Example: with 5 points and the dragged point at index 1, this yields point 1, then
        /// nothing before it (index -1 fails the check), then points 2 and 3.
        /// </summary>
        public override IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
        {
            yield return geometryPoint;

            var index = Visual.GeometryPoints.IndexOf(geometryPoint);

            foreach (var x in GetNeighboringGeometryPoints(index - 1, index - 2,
                x => x >= 0))
            {
                yield return x;
            }

            foreach (var x in GetNeighboringGeometryPoints(index + 1, index + 2,
                x => x < Visual.GeometryPoints.Count))
            {
                yield return x;
            }
        }
    }
}
