// Stand-in for WW.Cad (no registry serves it): LINE, RAY and XLINE entities.
using WW.Cad.IO;
using WW.Math;

namespace WW.Cad.Model.Entities
{
    /// <summary>
    /// A line segment in world coordinates (LINE).
    /// </summary>
    public class DxfLine : DxfEntity
    {
        internal DxfLine()
        {
        }

        public DxfLine(Point2D start, Point2D end)
        {
            Start = new Point3D(start, 0);
            End = new Point3D(end, 0);
        }

        public Point3D Start { get; private set; }

        public Point3D End { get; private set; }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 10:
                case 20:
                case 30:
                    Start = With(Start, group);
                    return true;
                case 11:
                case 21:
                case 31:
                    End = With(End, group);
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }

        internal override void Write(DxfGroupWriter writer)
        {
            writer.BeginEntity("LINE", this);
            writer.Write(100, "AcDbLine");
            writer.Write(10, Start);
            writer.Write(11, End);
        }
    }

    /// <summary>
    /// A line from a point on in one direction (RAY).
    /// </summary>
    public class DxfRay : DxfEntity
    {
        /// <summary>
        /// In this stub, RAY and XLINE have no Write of their own, so writing either to DXF throws
        /// NotSupportedException from the base class; WW.Cad itself writes both records.
        /// </summary>
        internal DxfRay()
        {
        }

        public Point3D StartPoint { get; private set; }

        /// <summary>
        /// The direction (group 11), a unit vector in files AutoCAD writes.
        /// </summary>
        public Vector3D Direction { get; private set; }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 10:
                case 20:
                case 30:
                    StartPoint = With(StartPoint, group);
                    return true;
                case 11:
                case 21:
                case 31:
                    Direction = With(Direction, group);
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }
    }

    /// <summary>
    /// A line through a point, endless both ways (XLINE).
    /// </summary>
    public class DxfXLine : DxfEntity
    {
        internal DxfXLine()
        {
        }

        public Point3D StartPoint { get; private set; }

        public Vector3D Direction { get; private set; }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 10:
                case 20:
                case 30:
                    StartPoint = With(StartPoint, group);
                    return true;
                case 11:
                case 21:
                case 31:
                    Direction = With(Direction, group);
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }
    }
}
