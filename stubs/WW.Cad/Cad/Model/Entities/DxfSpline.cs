// Stand-in for WW.Cad (no registry serves it): the SPLINE entity.
using System.Collections.Generic;
using WW.Cad.IO;
using WW.Math;

namespace WW.Cad.Model.Entities
{
    /// <summary>
    /// A NURBS curve in world coordinates (SPLINE): given by control points, knots and weights, by
    /// fit points it passes through, or both.
    /// </summary>
    public class DxfSpline : DxfEntity
    {
        public DxfSpline()
        {
            Degree = 3;
            FitPoints = new List<Point3D>();
            ControlPoints = new List<Point3D>();
            Knots = new List<double>();
            Weights = new List<double>();
        }

        public int Degree { get; set; }

        /// <summary>
        /// Flag 1.
        /// </summary>
        public bool Closed { get; set; }

        /// <summary>
        /// Flag 2.
        /// </summary>
        public bool IsPeriodic { get; internal set; }

        /// <summary>
        /// Flag 8: all points lie in one plane.
        /// </summary>
        public bool IsPlanar { get; set; }

        /// <summary>
        /// Flag 16: the spline is straight (the planar flag goes with it).
        /// </summary>
        public bool IsLinear { get; set; }

        /// <summary>
        /// Flag 4: the weights are used.
        /// </summary>
        internal bool IsRational { get; set; }

        /// <summary>
        /// Group 42.
        /// </summary>
        public double KnotTolerance { get; set; }

        /// <summary>
        /// Group 43.
        /// </summary>
        public double ControlPointTolerance { get; set; }

        /// <summary>
        /// Group 44.
        /// </summary>
        public double FitTolerance { get; set; }

        /// <summary>
        /// The points the curve passes through (group 11).
        /// </summary>
        public List<Point3D> FitPoints { get; }

        /// <summary>
        /// The control points (group 10).
        /// </summary>
        public List<Point3D> ControlPoints { get; }

        /// <summary>
        /// The knot values (group 40).
        /// </summary>
        public List<double> Knots { get; }

        /// <summary>
        /// The weights of the control points (group 41), when the file gives them.
        /// </summary>
        public List<double> Weights { get; }

        /// <summary>
        /// The control points as the points one edits the curve by.
        /// </summary>
        public InteractionControlPointCollection InteractionControlPoints
        {
            get { return new InteractionControlPointCollection(ControlPoints); }
        }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 10:
                    ControlPoints.Add(new Point3D(group.Double, 0, 0));
                    return true;
                case 20:
                case 30:
                    SetLast(ControlPoints, group);
                    return true;
                case 11:
                    FitPoints.Add(new Point3D(group.Double, 0, 0));
                    return true;
                case 21:
                case 31:
                    SetLast(FitPoints, group);
                    return true;
                case 40:
                    Knots.Add(group.Double);
                    return true;
                case 41:
                    Weights.Add(group.Double);
                    return true;
                case 42:
                    KnotTolerance = group.Double;
                    return true;
                case 43:
                    ControlPointTolerance = group.Double;
                    return true;
                case 44:
                    FitTolerance = group.Double;
                    return true;
                case 70:
                    int flags = group.Int;
                    Closed = (flags & 1) != 0;
                    IsPeriodic = (flags & 2) != 0;
                    IsRational = (flags & 4) != 0;
                    IsPlanar = (flags & 8) != 0;
                    IsLinear = (flags & 16) != 0;
                    return true;
                case 71:
                    Degree = group.Int;
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }

        private static void SetLast(List<Point3D> points, DxfGroup group)
        {
            if (points.Count > 0)
            {
                points[points.Count - 1] = With(points[points.Count - 1], group);
            }
        }

        internal override void Write(DxfGroupWriter writer)
        {
            writer.BeginEntity("SPLINE", this);
            writer.Write(100, "AcDbSpline");
            writer.Write(210, Extrusion);
            writer.Write(70, (Closed ? 1 : 0) | (IsPeriodic ? 2 : 0) | (IsRational ? 4 : 0) | (IsPlanar ? 8 : 0) | (IsLinear ? 16 : 0));
            writer.Write(71, Degree);
            writer.Write(72, Knots.Count);
            writer.Write(73, ControlPoints.Count);
            writer.Write(74, FitPoints.Count);
            writer.Write(42, KnotTolerance);
            writer.Write(43, ControlPointTolerance);
            writer.Write(44, FitTolerance);
            foreach (double knot in Knots)
            {
                writer.Write(40, knot);
            }

            foreach (double weight in Weights)
            {
                writer.Write(41, weight);
            }

            foreach (Point3D point in ControlPoints)
            {
                writer.Write(10, point);
            }

            foreach (Point3D point in FitPoints)
            {
                writer.Write(11, point);
            }
        }

        /// <summary>
        /// Read access to a spline's control points by position.
        /// </summary>
        public class InteractionControlPointCollection
        {
            private readonly List<Point3D> _points;

            internal InteractionControlPointCollection(List<Point3D> points)
            {
                _points = points;
            }

            public int Count
            {
                get { return _points.Count; }
            }

            public Point3D Get(int index)
            {
                return _points[index];
            }
        }
    }
}
