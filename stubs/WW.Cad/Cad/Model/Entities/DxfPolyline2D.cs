// Stand-in for WW.Cad (no registry serves it): the 2D and 3D POLYLINE entities and their vertices.
using System.Collections.Generic;
using System.Linq;
using WW.Cad.IO;
using WW.Math;

namespace WW.Cad.Model.Entities
{
    /// <summary>
    /// A vertex of a 2D polyline: its position and the bulge of the segment that starts at it, the
    /// tangent of a quarter of the segment's arc angle (0 for a straight segment, negative when the
    /// arc runs clockwise).
    /// </summary>
    public class DxfVertex2D
    {
        public DxfVertex2D(Point2D position)
        {
            Position = position;
        }

        internal DxfVertex2D(Point2D position, double bulge)
        {
            Position = position;
            Bulge = bulge;
        }

        public Point2D Position { get; }

        public double Bulge { get; set; }
    }

    public class DxfVertex2DCollection : List<DxfVertex2D>
    {
        internal DxfVertex2DCollection()
        {
        }

        public DxfVertex2DCollection(IEnumerable<DxfVertex2D> vertices)
            : base(vertices)
        {
        }
    }

    /// <summary>
    /// A vertex of a 3D polyline.
    /// </summary>
    public class DxfVertex3D
    {
        public DxfVertex3D(Point3D position)
        {
            Position = position;
        }

        public Point3D Position { get; }
    }

    public class DxfVertex3DCollection : List<DxfVertex3D>
    {
        internal DxfVertex3DCollection()
        {
        }

        public DxfVertex3DCollection(IEnumerable<DxfVertex3D> vertices)
            : base(vertices)
        {
        }
    }

    /// <summary>
    /// A polyline in the plane of its object coordinate system, with straight and arc segments
    /// (POLYLINE without the 3D, mesh and spline flags).
    /// </summary>
    public class DxfPolyline2D : DxfEntity
    {
        internal DxfPolyline2D()
        {
            Vertices = new DxfVertex2DCollection();
        }

        public DxfPolyline2D(IEnumerable<Point2D> points)
        {
            Vertices = new DxfVertex2DCollection(points.Select(point => new DxfVertex2D(point)));
        }

        public DxfVertex2DCollection Vertices { get; }

        /// <summary>
        /// True when a segment joins the last vertex to the first (flag 1).
        /// </summary>
        public bool Closed { get; set; }

        /// <summary>
        /// The Z of the polyline's plane in its object coordinate system.
        /// </summary>
        internal double Elevation { get; set; }

        internal override bool HasObjectCoordinates
        {
            get { return true; }
        }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 30:
                    // The polyline's own point is a dummy; only its Z, the elevation, counts.
                    Elevation = group.Double;
                    return true;
                case 70:
                    Closed = (group.Int & 1) != 0;
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }

        internal override void Write(DxfGroupWriter writer)
        {
            string handle = writer.BeginEntity("POLYLINE", this);
            writer.Write(100, "AcDb2dPolyline");
            writer.Write(66, 1);
            writer.Write(10, new Point3D(new Point2D(0, 0), Elevation));
            writer.Write(70, Closed ? 1 : 0);
            foreach (DxfVertex2D vertex in Vertices)
            {
                writer.BeginEntity("VERTEX", this, handle);
                writer.Write(100, "AcDbVertex");
                writer.Write(100, "AcDb2dVertex");
                writer.Write(10, new Point3D(vertex.Position, Elevation));
                if (vertex.Bulge != 0)
                {
                    writer.Write(42, vertex.Bulge);
                }

                writer.Write(70, 0);
            }

            writer.BeginEntity("SEQEND", this, handle);
        }
    }

    /// <summary>
    /// The kind of curve a spline-fit 2D polyline follows (POLYLINE group 75).
    /// </summary>
    public enum SplineType
    {
        None = 0,
        QuadraticBSpline = 5,
        CubicBSpline = 6,
        Bezier = 8
    }

    /// <summary>
    /// A 2D polyline smoothed into a spline (POLYLINE with flag 4): the frame of control points
    /// and the points that approximate the curve.
    /// </summary>
    public class DxfPolyline2DSpline : DxfEntity
    {
        internal DxfPolyline2DSpline()
        {
            ControlPoints = new List<Point2D>();
            ApproximationPoints = new List<Point2D>();
        }

        public SplineType SplineType { get; internal set; }

        /// <summary>
        /// The vertices of the spline frame (vertex flag 16).
        /// </summary>
        public List<Point2D> ControlPoints { get; }

        /// <summary>
        /// The points along the curve (vertex flag 8); worked out from the control points when the
        /// file has none.
        /// </summary>
        public List<Point2D> ApproximationPoints { get; }

        public bool Closed { get; internal set; }

        internal override bool HasObjectCoordinates
        {
            get { return true; }
        }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 70:
                    Closed = (group.Int & 1) != 0;
                    return true;
                case 75:
                    int type = group.Int;
                    SplineType = type == 5 || type == 6 || type == 8 ? (SplineType)type : SplineType.None;
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }
    }

    /// <summary>
    /// A polyline through points in world coordinates (POLYLINE with flag 8).
    /// </summary>
    public class DxfPolyline3D : DxfEntity
    {
        internal DxfPolyline3D()
        {
            Vertices = new DxfVertex3DCollection();
        }

        public DxfVertex3DCollection Vertices { get; }

        public bool Closed { get; internal set; }

        internal override bool ApplyGroup(DxfGroup group)
        {
            if (group.Code == 70)
            {
                Closed = (group.Int & 1) != 0;
                return true;
            }

            return base.ApplyGroup(group);
        }
    }
}
