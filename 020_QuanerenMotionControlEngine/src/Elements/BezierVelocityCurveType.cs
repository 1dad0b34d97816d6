/*
 * Lists the shapes of a velocity curve, using the rising or falling direction and the concavity.
 */
namespace Quaneren.MotionControl.Engine.Elements
{
    internal enum BezierVelocityCurveType
    {
        IncreasingConcaveUp = 0,
        IncreasingConcaveDown = 1,
        DecreasingConcaveUp = 2,
        DecreasingConcaveDown = 3,
        Constant = 4,
    }
}
