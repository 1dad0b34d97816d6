using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Mathematics
{
    public partial class PolygonSet
    {
        /// <summary>
        /// The union of the polygons, merged one by one: each polygon is joined with every result
        /// so far that it meets.
        /// </summary>
        public static IEnumerable<Poly2d> Union(IEnumerable<Poly2d> polygons)
        {
            List<Poly2d> result = new List<Poly2d>();
            foreach (Poly2d polygon in polygons)
            {
                Poly2d merged = polygon;
                List<Poly2d> rest = new List<Poly2d>();
                List<Poly2d> holes = new List<Poly2d>();
                foreach (Poly2d other in result)
                {
                    if (HasIntersection(merged, other))
                    {
                        var union = UnionPairSortHoles(merged, other);
                        merged = union.Key;
                        holes.AddRange(union.Value);
                    }
                    else
                        rest.Add(other);
                }
                rest.Add(merged);
                rest.AddRange(holes);
                result = rest;
            }
            return result;
        }
    }
}
