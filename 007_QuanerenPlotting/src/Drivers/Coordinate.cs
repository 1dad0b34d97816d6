namespace Quaneren.Plotting.Drivers
{
    /// <summary>
    /// A table position reported by the controller (XY and JOG replies, digitizing).
    /// InvalidCoordinate stands for "no position received".
    /// </summary>
    public struct Coordinate
    {
        public static readonly Coordinate Zero = new Coordinate(0, 0);

        public static readonly Coordinate InvalidCoordinate = new Coordinate(double.NaN, double.NaN);

        public Coordinate(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}
