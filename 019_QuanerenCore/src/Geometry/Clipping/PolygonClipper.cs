/*
 * Collects integer paths tagged as subject or clip, and on each Execute copies them into a new
 * Clipper2 Clipper64, runs the chosen boolean operation and rebuilds the result as this library's
 * PolyTree of PolyNode objects. The stored paths stay in the list until Clear, so Execute can run
 * again with another operation on the same input. The options flags set the Clipper64 collinear
 * and reversal switches. The two ToClipper2 overloads map the local enums onto Clipper2's own.
 */
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace Quaneren.Core.Geometry.Clipping
{
    /// <summary>
    /// Boolean operations on integer polygons: subject and clip paths are added, Execute gives the
    /// result as a tree of outer polygons and holes. The clipping itself is done by Clipper2.
    /// </summary>
    public class PolygonClipper
    {
        /// <summary>
        /// Bit flags: Execute tests PreserveCollinear and ReverseSolution with a bitwise AND, so
        /// both may be set together.
        /// </summary>
        private readonly ClipperOptions _options;
        private readonly List<(PolygonPath Path, PolyType Type, bool Closed)> _paths = new List<(PolygonPath, PolyType, bool)>();

        public PolygonClipper(ClipperOptions options = ClipperOptions.None)
        {
            _options = options;
        }

        public void AddPath(PolygonPath path, PolyType polyType, bool closed)
        {
            _paths.Add((path, polyType, closed));
        }

        public void AddPaths(PolygonPaths paths, PolyType polyType, bool closed)
        {
            foreach (var path in paths)
            {
                AddPath(path, polyType, closed);
            }
        }

        public void Clear()
        {
            _paths.Clear();
        }

        /// <summary>
        /// Clipper2 takes one fill rule for both sets, so the subject's rule is used. Returns false
        /// when the operation fails.
        /// </summary>
        public bool Execute(ClipType clipType, PolyFillType subjectFillType, PolyFillType clipFillType, out PolyTree solution)
        {
            // A new Clipper64 for each call carries nothing over from an earlier Execute, and
            // every stored path is added again.
            var clipper = new Clipper64
            {
                PreserveCollinear = (_options & ClipperOptions.PreserveCollinear) != 0,
                ReverseSolution = (_options & ClipperOptions.ReverseSolution) != 0
            };

            foreach (var (path, polyType, closed) in _paths)
            {
                var converted = new Path64(path.Select(p => new Point64(p.X, p.Y)));
                // Clip paths go in as closed whatever the closed flag says; only subject paths can
                // be added as open.
                if (polyType == PolyType.Clip)
                {
                    clipper.AddClip(converted);
                }
                else if (closed)
                {
                    clipper.AddSubject(converted);
                }
                else
                {
                    clipper.AddOpenSubject(converted);
                }
            }

            var tree = new PolyTree64();
            var openPaths = new Paths64();
            // Closed results are written into tree and open subject results into openPaths.
            var succeeded = clipper.Execute(ToClipper2(clipType), ToClipper2(subjectFillType), tree, openPaths);

            // solution is assigned before the failure check, so when Execute returns false the
            // caller gets an empty tree, not null.
            solution = new PolyTree();
            if (!succeeded)
            {
                return false;
            }

            // The Clipper2 root itself is skipped; its children become children of solution, which
            // serves as the root.
            AddChildren(solution, solution, tree);
            // Open results are appended after the closed tree as direct children of the root
            // marked IsOpen, so AllPolys lists every closed node before any open one.
            foreach (var open in openPaths)
            {
                var node = NewNode(open, true);
                solution.AddChild(node);
                solution.AllPolys.Add(node);
            }
            return true;
        }

        private static void AddChildren(PolyTree tree, PolyNode parent, PolyPath64 source)
        {
            for (var i = 0; i < source.Count; i++)
            {
                var child = source[i];
                var node = NewNode(child.Polygon, false);
                parent.AddChild(node);
                // AllPolys is filled depth-first in pre-order: a node is listed before its holes
                // and any outers nested inside them.
                tree.AllPolys.Add(node);
                AddChildren(tree, node, child);
            }
        }

        private static PolyNode NewNode(Path64 polygon, bool isOpen)
        {
            var node = new PolyNode { IsOpen = isOpen };
            // A null polygon gives a node with an empty point list instead of an exception.
            if (polygon != null)
            {
                node.Polygon.AddRange(polygon.Select(p => new IntPoint(p.X, p.Y)));
            }
            return node;
        }

        private static Clipper2Lib.ClipType ToClipper2(ClipType clipType)
        {
            switch (clipType)
            {
                case ClipType.Union: return Clipper2Lib.ClipType.Union;
                case ClipType.Difference: return Clipper2Lib.ClipType.Difference;
                case ClipType.Xor: return Clipper2Lib.ClipType.Xor;
                // Any value other than Union, Difference and Xor, Intersection included, maps to
                // Intersection.
                default: return Clipper2Lib.ClipType.Intersection;
            }
        }

        private static FillRule ToClipper2(PolyFillType fillType)
        {
            switch (fillType)
            {
                case PolyFillType.NonZero: return FillRule.NonZero;
                case PolyFillType.Positive: return FillRule.Positive;
                case PolyFillType.Negative: return FillRule.Negative;
                // Any value other than NonZero, Positive and Negative maps to EvenOdd.
                default: return FillRule.EvenOdd;
            }
        }
    }
}
