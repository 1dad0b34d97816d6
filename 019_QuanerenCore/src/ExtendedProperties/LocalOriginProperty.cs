/*
 * An extended pattern property that stores a Point2d position under the name
 * "LocalOriginProperty". ExtendedPropertyCollection validation does not count this type, so a
 * collection may hold several. Clone builds a new instance with the same position.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.ExtendedProperties
{
  [Serializable]
  [Obfuscation(Exclude = true)]
  [DataContract(Name = "LocalOriginProperty", Namespace = "http://quaneren.example/xml/plotting")]
  public class LocalOriginProperty : ExtendedPatternProperty
  {
    [DataMember (Name = "Position")]
    private Point2d _position;

    public LocalOriginProperty(Point2d position)
      : base("LocalOriginProperty")
    {
        this._position = position;
    }

    public Point2d Position => _position;

    public override ExtendedPatternProperty Clone()
    {
      return new LocalOriginProperty(this._position);
    }
  }
}
