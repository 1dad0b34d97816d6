/*
 * Turns the vertex types of DXF lightweight, 2D and 3D polylines, and bare 3D points, into one
 * immutable pair of a 2D point and a bulge. Each point goes through Utilities.ToPoint together
 * with the length units. The static ToCallabexVertices overloads map a whole collection, in source
 * order, into a new list with one vertex per input item.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quaneren.Core;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;
using WW.Math.Geometry;
using Point = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Conversion.Dxf.Dxf
{
    /// <summary>
    /// The debugger shows the DebuggerDisplay string without quotes because of nq.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public struct CallabexVertex
    {
        public readonly Point Point;
        /// <summary>
        /// Bulge follows the DXF meaning: zero gives a straight segment to the next vertex, and any
        /// other value is the tangent of a quarter of the arc's included angle, with its sign
        /// giving the direction.
        /// </summary>
        public readonly double Bulge;

        public CallabexVertex(DxfLwPolyline.Vertex vertex, LengthUnits units)
        {
            Point = Utilities.ToPoint(vertex, units);
            Bulge = vertex.Bulge;
        }

        public CallabexVertex(DxfVertex2D vertex, LengthUnits units)
        {
            Point = Utilities.ToPoint(vertex, units);
            Bulge = vertex.Bulge;
        }

        /// <summary>
        /// 3D vertices and plain points carry no bulge here, so they always get 0 and produce
        /// straight segments only.
        /// </summary>
        public CallabexVertex(DxfVertex3D vertex, LengthUnits units)
        {
            Point = Utilities.ToPoint(vertex, units);
            Bulge = 0;
        }

        public CallabexVertex(Point3D point, LengthUnits units)
        {
            Point = Utilities.ToPoint(point, units);
            Bulge = 0;
        }

        public static List<CallabexVertex> ToCallabexVertices(DxfLwPolyline.VertexCollection vertices, LengthUnits units)
        {
            return vertices.Select(vertex => new CallabexVertex(vertex, units)).ToList();
        }

        public static List<CallabexVertex> ToCallabexVertices(DxfVertex2DCollection vertices, LengthUnits units)
        {
            return vertices.Select(vertex => new CallabexVertex(vertex, units)).ToList();
        }

        public static List<CallabexVertex> ToCallabexVertices(DxfVertex3DCollection vertices, LengthUnits units)
        {
            return vertices.Select(vertex => new CallabexVertex(vertex, units)).ToList();
        }

        public static List<CallabexVertex> ToCallabexVertices(List<Point3D> points, LengthUnits units)
        {
            return points.Select(point => new CallabexVertex(point, units)).ToList();
        }

        public string DebuggerDisplay => $"Point: {Point}, Bulge: {Bulge}";
    }
}
