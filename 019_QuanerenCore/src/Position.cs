/*
 * Builds a 2D transform from a location and a rotation, calling Rotate before Translate, and keeps
 * both values for reading.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Core
{
    public class Position : Transform2d
    {
        public Position(Point2d location, double rotation)
        {
            Location = location;
            Rotation = rotation;
            Rotate(rotation);
            Translate(location);
        }

        public Point2d Location { get; private set; }

        public double Rotation { get; private set; }
    }
}
