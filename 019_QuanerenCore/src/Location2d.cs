/*
 * Holds a two-dimensional location as a mutable value type that pairs a Point2d position with a
 * double rotation, exposed through ILocation2d.
 */
namespace Quaneren.Core
{
    public struct Location2d : ILocation2d
    {
        Point2d _position;
        double _rotation;

        /// <summary>
        /// Copies both values from any ILocation2d implementation; a null argument throws on
        /// reading Position.
        /// </summary>
        public Location2d(ILocation2d location)
        {
            _position = location.Position;
            _rotation = location.Rotation;
        }

        public Location2d(Point2d position, double rotation)
        {
            _position = position;
            _rotation = rotation;
        }

        public Point2d Position
        {
            get { return _position; }
            set
            {
                _position = value;
            }
        }

        /// <summary>
        /// Stored exactly as given, with no normalization or range check.
        /// </summary>
        public double Rotation
        {
            get { return _rotation; }
            set
            {
                _rotation = value;
            }
        }
    }
}
