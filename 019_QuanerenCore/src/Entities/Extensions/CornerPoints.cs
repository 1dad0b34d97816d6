/*
 * Holds corner data: connector and trim flags, six points, and heel and toe extensions at each
 * end. Because it is a struct, it is copied on assignment, so changes made to a copy never reach
 * the caller.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities.Extensions
{
    public struct CornerPoints
    {
        public bool useStartConnector;
        public bool useEndConnector;
        public bool useStartConnectorToTrim;
        public bool useEndConnectorToTrim;

        public Point2d startPoint;
        public Point2d endPoint;
        public Point2d startConnectorStartPoint;
        public Point2d startConnectorEndPoint;
        public Point2d endConnectorStartPoint;
        public Point2d endConnectorEndPoint;

        public double startPointHeelExtension;
        public double startPointToeExtension;
        public double endPointHeelExtension;
        public double endPointToeExtension;
    }
}
