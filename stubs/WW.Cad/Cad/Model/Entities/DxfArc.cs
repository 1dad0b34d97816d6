// Stand-in for WW.Cad (no registry serves it): CIRCLE, ARC and ELLIPSE entities.
using WW.Cad.IO;
using WW.Math;

namespace WW.Cad.Model.Entities
{
    /// <summary>
    /// A circle in its object coordinate system (CIRCLE).
    /// </summary>
    public class DxfCircle : DxfEntity
    {
        internal DxfCircle()
        {
        }

        public DxfCircle(Point2D center, double radius)
        {
            Center = new Point3D(center, 0);
            Radius = radius;
        }

        public Point3D Center { get; private set; }

        public double Radius { get; private set; }

        internal override bool HasObjectCoordinates
        {
            get { return true; }
        }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 10:
                case 20:
                case 30:
                    Center = With(Center, group);
                    return true;
                case 40:
                    Radius = group.Double;
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }

        internal override void Write(DxfGroupWriter writer)
        {
            writer.BeginEntity("CIRCLE", this);
            writer.Write(100, "AcDbCircle");
            writer.Write(10, Center);
            writer.Write(40, Radius);
        }
    }

    /// <summary>
    /// A circular arc in its object coordinate system, running counterclockwise from the start to
    /// the end angle (ARC). Angles are in radians.
    /// </summary>
    public class DxfArc : DxfEntity
    {
        internal DxfArc()
        {
        }

        public DxfArc(Point3D center, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public Point3D Center { get; private set; }

        public double Radius { get; private set; }

        public double StartAngle { get; private set; }

        public double EndAngle { get; private set; }

        internal override bool HasObjectCoordinates
        {
            get { return true; }
        }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 10:
                case 20:
                case 30:
                    Center = With(Center, group);
                    return true;
                case 40:
                    Radius = group.Double;
                    return true;
                case 50:
                    StartAngle = ToRadians(group.Double);
                    return true;
                case 51:
                    EndAngle = ToRadians(group.Double);
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }

        internal override void Write(DxfGroupWriter writer)
        {
            writer.BeginEntity("ARC", this);
            writer.Write(100, "AcDbCircle");
            writer.Write(10, Center);
            writer.Write(40, Radius);
            writer.Write(100, "AcDbArc");
            writer.Write(50, ToDegrees(StartAngle));
            writer.Write(51, ToDegrees(EndAngle));
        }
    }

    /// <summary>
    /// An ellipse or elliptical arc in world coordinates (ELLIPSE); the parameters run from 0 to 2π
    /// for the whole ellipse.
    /// </summary>
    public class DxfEllipse : DxfEntity
    {
        internal DxfEllipse()
        {
            EndParameter = 2 * System.Math.PI;
        }

        public DxfEllipse(Point3D center, Vector3D majorAxisEndPoint, double minorToMajorRatio)
            : this()
        {
            Center = center;
            MajorAxisEndPoint = majorAxisEndPoint;
            MinorToMajorRatio = minorToMajorRatio;
        }

        public Point3D Center { get; private set; }

        /// <summary>
        /// The end of the major axis relative to the center.
        /// </summary>
        public Vector3D MajorAxisEndPoint { get; private set; }

        public double MinorToMajorRatio { get; private set; }

        public double StartParameter { get; private set; }

        public double EndParameter { get; private set; }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 10:
                case 20:
                case 30:
                    Center = With(Center, group);
                    return true;
                case 11:
                case 21:
                case 31:
                    MajorAxisEndPoint = With(MajorAxisEndPoint, group);
                    return true;
                case 40:
                    MinorToMajorRatio = group.Double;
                    return true;
                case 41:
                    StartParameter = group.Double;
                    return true;
                case 42:
                    EndParameter = group.Double;
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }

        internal override void Write(DxfGroupWriter writer)
        {
            writer.BeginEntity("ELLIPSE", this);
            writer.Write(100, "AcDbEllipse");
            writer.Write(10, Center);
            writer.Write(11, MajorAxisEndPoint);
            writer.Write(210, Extrusion);
            writer.Write(40, MinorToMajorRatio);
            writer.Write(41, StartParameter);
            writer.Write(42, EndParameter);
        }
    }
}
