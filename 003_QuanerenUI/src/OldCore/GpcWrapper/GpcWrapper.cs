// Stand-in for the GPC (General Polygon Clipper) native library behind the old GpcWrapper: the
// wrapper's Polygon / Clip surface that PolygonSetGPC calls, with the clipping handed on to the
// served Clipper2 package.
using System.Collections.Generic;
using System.Linq;

using Clipper2Lib;
using Quaneren.Mathematics;

namespace GpcWrapper
{
    /// <summary>
    /// The polygon clipping of the old PolygonSetGPC (union, difference, intersection, exclusive or
    /// of polygons with holes). The native GPC library it wrapped is not here; the clipping is
    /// done by Clipper2.
    /// </summary>
    public static class GpcWrapper
    {
        /// <summary>Decimal places the coordinates keep while clipping.</summary>
        private const int Precision = 6;

        public static Polygon Clip(GpcOperation operation, Polygon subject, Polygon clip)
        {
            ClipperD clipper = new ClipperD(Precision);
            clipper.AddSubject(subject.ToPaths());
            clipper.AddClip(clip.ToPaths());
            PolyTreeD tree = new PolyTreeD();
            clipper.Execute(ToClipType(operation), FillRule.EvenOdd, tree);

            Polygon result = new Polygon();
            Add(result, tree);
            return result;
        }

        private static void Add(Polygon result, PolyPathBase node)
        {
            foreach (PolyPathD child in node)
            {
                result.AddContour(new VertexList(child.Polygon.Select(p => new Vertex(p.x, p.y))), child.IsHole);
                Add(result, child);
            }
        }

        private static ClipType ToClipType(GpcOperation operation)
        {
            switch (operation)
            {
                case GpcOperation.Difference:
                    return ClipType.Difference;
                case GpcOperation.Intersection:
                    return ClipType.Intersection;
                case GpcOperation.XOr:
                    return ClipType.Xor;
                default:
                    return ClipType.Union;
            }
        }
    }

    /// <summary>A set of contours, each an outline or a hole.</summary>
    public class Polygon
    {
        private readonly List<VertexList> _contours = new List<VertexList>();
        private readonly List<bool> _holes = new List<bool>();

        public Polygon()
        {
        }

        /// <summary>One outline from a polyline; a closing point equal to the first is dropped.</summary>
        public Polygon(Poly2d poly)
        {
            List<Point2d> pts = poly.ToList();
            if (pts.Count > 1 && pts[0] == pts[pts.Count - 1])
                pts.RemoveAt(pts.Count - 1);
            AddContour(new VertexList(pts.Select(p => new Vertex(p.X, p.Y))), false);
        }

        public int NofContours
        {
            get { return _contours.Count; }
        }

        public VertexList[] Contour
        {
            get { return _contours.ToArray(); }
        }

        public bool[] ContourIsHole
        {
            get { return _holes.ToArray(); }
        }

        public void AddContour(VertexList contour, bool isHole)
        {
            _contours.Add(contour);
            _holes.Add(isHole);
        }

        /// <summary>Every contour as a closed polyline, outlines and holes alike.</summary>
        public IEnumerable<Poly2d> ToPoly2d()
        {
            return _contours.Select(c => c.ToPoly());
        }

        internal PathsD ToPaths()
        {
            PathsD paths = new PathsD();
            foreach (VertexList contour in _contours)
                paths.Add(new PathD(contour.Vertex.Select(v => new PointD(v.X, v.Y))));
            return paths;
        }
    }

    /// <summary>The corners of one contour.</summary>
    public class VertexList
    {
        public VertexList(IEnumerable<Vertex> vertices)
        {
            Vertex = vertices.ToArray();
        }

        public Vertex[] Vertex { get; private set; }

        public int NofVertices
        {
            get { return Vertex.Length; }
        }

        /// <summary>The contour as a closed polyline (its first point repeated at the end).</summary>
        public Poly2d ToPoly()
        {
            Poly2d poly = new Poly2d(Vertex.Select(v => new Point2d(v.X, v.Y)));
            if (poly.Count > 0)
                poly.Add(poly[0]);
            return poly;
        }
    }

    public struct Vertex
    {
        public Vertex(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X;
        public double Y;
    }
}
