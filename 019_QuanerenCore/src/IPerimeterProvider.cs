using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core
{
  /// <summary>An object capable of providing a perimeter for a given page context.</summary>
  public interface IPerimeterProvider
  {
    /// <summary>Gets the PerimeterType.</summary>
    PerimeterType PerimeterType { get; }
    /// <summary>Gets the PerimeterOptions.</summary>
    PerimeterOptions PerimeterOptions { get; }
    /// <summary>Return a Poly that outlines the scan defined for this provider, with all its adornments,
    /// suitable for use in nesting algorithms.</summary>
    Poly2d GetNestingPerimeter();
    /// <summary>Returns a perimeter results that describes the orientation aware perimeters found</summary>
    PerimeterResult GetPerimeterResult();
  }
}
