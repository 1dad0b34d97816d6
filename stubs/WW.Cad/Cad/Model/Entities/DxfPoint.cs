// Stand-in for WW.Cad (no registry serves it): POINT and SOLID entities.
using System.Collections.Generic;
using WW.Cad.IO;
using WW.Math;

namespace WW.Cad.Model.Entities
{
    /// <summary>
    /// A point in world coordinates (POINT).
    /// </summary>
    public class DxfPoint : DxfEntity
    {
        internal DxfPoint()
        {
        }

        public DxfPoint(EntityColor color, Point2D position)
        {
            Color = color;
            Position = new Point3D(position, 0);
        }

        public Point3D Position { get; private set; }

        /// <summary>
        /// The thickness (group 39).
        /// </summary>
        public double Thickness { get; set; }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 10:
                case 20:
                case 30:
                    Position = With(Position, group);
                    return true;
                case 39:
                    Thickness = group.Double;
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }

        internal override void Write(DxfGroupWriter writer)
        {
            writer.BeginEntity("POINT", this);
            writer.Write(100, "AcDbPoint");
            writer.Write(10, Position);
            if (Thickness != 0)
            {
                writer.Write(39, Thickness);
            }
        }
    }

    /// <summary>
    /// A filled triangle or quadrilateral in its object coordinate system (SOLID).
    /// </summary>
    public class DxfSolid : DxfEntity
    {
        internal DxfSolid()
        {
            Points = new List<Point3D> { default(Point3D), default(Point3D), default(Point3D), default(Point3D) };
        }

        /// <summary>
        /// The four corners in the order the file gives them (groups 10 to 13); a triangle repeats
        /// its third corner. The outline runs through corners 1, 2, 4, 3.
        /// </summary>
        public List<Point3D> Points { get; }

        internal override bool HasObjectCoordinates
        {
            get { return true; }
        }

        internal override bool ApplyGroup(DxfGroup group)
        {
            int corner = group.Code % 10;
            if (group.Code >= 10 && group.Code < 40 && corner <= 3)
            {
                Points[corner] = With(Points[corner], group);
                return true;
            }

            return base.ApplyGroup(group);
        }
    }
}
