using System;
using System.Linq;
using System.Windows;

namespace Quaneren.Core
{
  /// <summary>Named value constants used throughout this project.</summary>
  public static class Vals
  {
    ///<summary>arc tan/radian tolerance for collinear lines.</summary>
    public const double TolCollinear = 1E-05;
    ///<summary>Tolerance to closeness of tangent vectors in degrees.</summary>
    public const double TolTangent = 1E-03;
    ///<summary>A very small number.</summary>
    public const double ValSmall = .1;
    ///<summary>A tiny but not 'zero' number.</summary>
    public const double ValTiny = 1E-306;
    ///<summary>Smallest movement distance.</summary>
    public const double ValMinMove = 0.01;
    ///<summary>General purpose Interpolate tolerance.</summary>
    public const double TolInterpolate = 0.001;
    ///<summary>General purpose Perimeter tolerance.</summary>
    public const double TolPerimeter = 0.005;
    ///<summary>General purpose interpolation length tolerance.</summary>
    public const double TolInterpLength = 1E-03;
    ///<summary>Tolerance for joining perimeters.</summary>
    public const double PerimeterJoin = 0.011;
    ///<summary>Tolerance for considering perfect match.</summary>
    public const double PerfectMatch = 1E-12;
    ///<summary>Smallest tolerance to use for ToPoly.</summary>
    public const double ToPolyTolerance = 0.04;
    ///<summary>The increments in which tolerance is incremented for ToPoly.</summary>
    public const double PolyToleranceIncrement = 0.01;
    ///<summary>Hue tolerance.</summary>
    public const double HueTolerance = 0.05;
    ///<summary>Small Y value for hit testing lines.</summary>
    public const double DRb = 1E-06;
    ///<summary>Nesting spacing tolerance.</summary>
    public const double NestingSpacingTolerance = 0.02;
    ///<summary>External Poly tolerance.</summary>
    public const double ExternalPolyTolerance = 0.002;
    ///<summary>Tolerance to translate from image coordinates into machine coordinates.</summary>
    public const double ToMachineTolerance = 0.02;
    /// <summary>2*PI.</summary>
    public const double Tau = Math.PI * 2;
    ///<summary>When we inflate bounds that are empty, inflate them by this amount.</summary>
    public const double ZeroBoundsInflationTolerance = 3.0;

    /// <summary>Minimum value used to determine when an element is too small to produce data with.</summary>
    public const double MinElementLength = 0.0195;

    /// <summary>The height at which subpart id text is first plottable.</summary>
    public const double MinPlottingTextHeight = 0.125;

    /// <summary>The height at which subpart id text is first plottable.</summary>
    public const double MinReferenceTextHeight  = 0.0625;
   
    /// <summary>The minimum spacing between pattern copies.</summary>
    public const double MinimumInterCopySpacing = 0.002;

    /// <summary>The minimum length of an arc, circle, or line.</summary>
    public const double MinimumPrimitiveElementLength = 0.002;
  }
}
