using Quaneren.Core.Geometry;

namespace Quaneren.Core
{
  /// <summary>An object capable of providing a Point2d location.</summary>
  public interface IPosition2dProvider 
  {
    /// <summary>Gets the Location.</summary>
    Point2d Location { get; }
    /// <summary>Return a new instance with the new Locaiton value applied.</summary>
    IPosition2dProvider WithLocation(Point2d location);
    /// <summary>Gets the Angle expressed in RotationUnits.</summary>
    double Rotation { get; }
    /// <summary>Return a new instance with the new Rotaion value applied.</summary>
    IPosition2dProvider WithRotation(double rotation);
    /// <summary>Gets the boolean value indicator that this part is flipped.</summary>
    bool Flipped { get; }
    /// <summary>Return a new instance with the new Flipped value applied.</summary>
    IPosition2dProvider WithFlipped(bool flipped);
  }
}
