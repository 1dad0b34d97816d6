namespace Quaneren.Mathematics
{
    /// <summary> Various named Epsilon parameters 
    /// 
    /// </summary>
    public class Vals
    {
        /// <summary>
        /// A Point to a line test much meats this epsilon if the point can be said to be on 
        /// the line, AND if two lines are much hold and intersection or colinearity test 
        /// </summary>
        public const double tolColinear = 0.00001;

        /// <summary>
        /// If two arcs join on a given tangent, then the angle between the opinion must meat
        /// this epsilon... This epsilon is used for all tangent joins due to Type II futility 
        /// </summary>
        public const double tolTangent = 0.001;

        /// <summary>
        /// A unit test for a largeish value that would be found in the context of an
        /// Quaneren work piece        /// 
        /// </summary>
        public const double valSmall = 1.0 / 10.0;

        /// <summary>
        /// The smallest possible value for stress testing 
        /// </summary>
        public const double valTiny = 1.0e-306;

        /// <summary>
        /// A test value used to show if a move or offset is small enough to safly ignore 
        /// </summary>
        public const double valMinMove = 1.0 / 100.0;

        /// <summary>
        /// Interpolate methods find a set of points given a curve or spline. This number is 
        /// the largest distance reported by individual segments as being the largest deviation 
        /// with regards to an approximation... This value is used to manage
        /// Spline(Curve)::ApproximateWithArcs and Quaneren calls to BreakUp()        /// 
        /// </summary>
        public const double tolInterpolate = 0.001;

        /// <summary>
        /// When testing to see if an outline is an inner outline of a piece, and not the shirt 
        /// outline the minimum distance betrween two outlines is (for some types of patterns...) 
        /// expected to be zero if they are called... This value is used to say the perimeter of 
        /// of the outlines are expected to be less than this much apart 
        /// </summary>
        public const double tolPerimeter = 0.005;

        /// <summary>
        /// Interpolated set of points dissected with the tol_interpolate testing still 
        /// does not give the correct chord length if the length of a chord is 
        /// too small. This was causing a problem with the scouting code because the  
        /// chord lengths were zero. I am assuming that one should simply move onto 
        /// the next segment in this case... which is what the complier's "break" 
        /// instruction does, but the short circuit test for the tolerance is made 
        /// so that these two numbers play well together, using the bandwidth number 
        /// found in @ref BreakUp as the upper limit of an error found in the distance 
        /// between two points. You should notice if 
        ///      tol_interplength < tol_interpolate then 
        ///      tol_interplength < BreakUp.Error() and tol_interplength < Spline.Error() 
        /// </summary>
        public const double tolInterpLength = 0.001;

        /// <summary>
        /// In some contexts I need to check if two outlines, or two
        /// portions of the same outline have the same PERIMETER but not visually 
        /// join at all... this is a perimeter length less than this and the two can be 
        /// seen to join, less than this and they cannot...         
        /// </summary>
        public const double PerimeterJoin = (1.0 / 100.0);

        /// <summary> Results from finding an intersection of matrices that are nearly zero.
        /// Tough for double precision... 
        /// </summary>
        public const double PerfectMatch = 0.000000000001;

        /// <summary> Do not instantiate 
        /// 
        /// </summary>
        private Vals()
        {
        }
        // constructor

    }
}
