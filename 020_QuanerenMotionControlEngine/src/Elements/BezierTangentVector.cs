namespace Quaneren.MotionControl.Engine.Elements
{
    /// <summary>
    /// One sample of a Bezier segment: the arc length from the segment start, the tangent
    /// direction (radians) and the radius of curvature there.
    /// </summary>
    public struct BezierTangentVector
    {
        public BezierTangentVector(double displacement, double tangentAngle, double radiusOfCurvature)
        {
            Displacement = displacement;
            TangentAngle = tangentAngle;
            RadiusOfCurvature = radiusOfCurvature;
        }

        public double Displacement { get; }
        public double TangentAngle { get; }
        public double RadiusOfCurvature { get; }
    }
}
