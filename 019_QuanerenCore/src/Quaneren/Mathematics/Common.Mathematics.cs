using System.Collections.Generic;
using System.Linq;

using Quaneren.Psxml;

namespace Quaneren.Mathematics
{
    public enum AngleUnits
    {
        Radians,
        Degrees,
    }

    public enum LengthUnits
    {
        Inches,
        Feet,
        Yards,
        Millimeters,
        Centimeters,
        Meters,
    }

    public enum CurveInvalidateCause
    {
        Full, Added, Removed, Transformed
    }

    public delegate void CurveInvalidated(CurveInvalidateEventArgs args);

    internal interface IControlPoints
    {
        Point2d GetControlPoint(int i);
        int GetControlPointCount();
        void SetControlPoint(int i, Point2d pt);
    }
    
    /// <summary>
    /// Pairwise polygon operations; union and subtraction may give zero, one or several polygons.
    /// </summary>
    public interface IPolygonSet
    {
        IEnumerable<Poly2d> UnionPair(Poly2d a, Poly2d b);

        IEnumerable<Poly2d> SubtractPair(Poly2d a, Poly2d b);

        bool HasIntersection(Poly2d a, Poly2d b);

        double IntersectionArea(Poly2d a, Poly2d b);
    }


    public interface IMinMaxable
    {
        MinMax MinMax
        {
            get;
        }
    }
    /// <summary>
    /// Determinate returns the determinant of the transform; its sign shows whether the transform
    /// mirrors shapes.
    /// </summary>
    public interface ITransform2d
    {
        Point2d Transform(double x, double y);

        Point2d Transform(Point2d pt);

        Line2d Transform(Point2d pt, double angle);

        IEnumerable<Point2d> Transform(IEnumerable<Point2d> pts);

        Line2d Transform(Line2d ln);

        Point2d[] Transform(Point2d[] poly);

        double Determinate();

        /// <summary>
        /// The raw matrix behind the transform; its dimensions are not fixed by this interface.
        /// </summary>
        double[,] Data
        {
            get;
        }
    }

    /// <summary>
    /// Signs are meaningful: negative means opposite sides, zero colinear, positive the same side,
    /// so callers may compare against zero.
    /// </summary>
    public enum SameSideCode
    {
        OppositeSides = -1,
        Colinear = 0,
        SameSide = 1,
    }

    /// <summary>
    /// Follows the sign of the orientation test: negative right, zero on the line, positive left.
    /// </summary>
    public enum LeftOfCode
    {
        Right = -1,
        On = 0,
        Left = 1
    }

    /// <summary>Returned from 
    /// <see cref="Line2d.Intersect(Line2d ln1,Line2d ln2)">Intersect</see>    
    /// 
    /// Indicates if either input was a simple line or ray. ?Also Indicates if an input is a string of aligned lines, (for use when one implements a limited PolyLine type for managing 
    /// raster lines, and the like, which may be aligned to a grid).?    
    /// </summary>
    public enum IntersectionCode
    {
        /// <summary>The position test containd a degenerate line  
        /// 
        /// </summary>
        InputWasPoint = -2,

        /// <summary>Return code if the slope of the two lines is the same, and the lines are not colinear.
        /// 
        /// </summary> 
        InputWasParallel = -1,

        /// <summary>return code of legal values for an IntersectionTest  No object, cross or otherwise, was the inputs 
        /// when extended are colinear.  
        /// 
        ///  </summary>
        InputWasColinear = 0,

        /// <summary>Intersection was found but was not on either projection.
        /// 
        /// </summary> 
        NotOnAorB = 1,

        /// <summary>For when an intersection was found, but was ONLY on the projected line of LineA.
        /// 
        /// </summary>
        OnA = 2,

        /// <summary>For when an intersection was found, but was ONLY on the projected line of LineB.
        /// 
        ///  </summary>
        OnB = 3,

        /// <summary>For when an intersection was found, and was ON the projected line of LineA and LineB
        /// 
        /// </summary>
        OnAandB = 4
    }

}
