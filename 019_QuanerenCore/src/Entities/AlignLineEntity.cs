/*
 * A line entity built from a layer, two end points and an optional persistent id. Every other base
 * setting is a fixed default, such as the default seam, an empty dynamic entity collection and
 * order -1.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
  [Serializable]
  [Obfuscation(Exclude = true)]
  [DataContract(Name = "ALignLine", Namespace = "http://quaneren.example/xml/entities")]
  public class AlignLineEntity : LineEntity
  {
    public AlignLineEntity(
      Layer layer,
      Point2d start,
      Point2d end,
      Guid? persistentId = null)
      : base(layer, null, start, end, ContinuousEntity.DefaultSeam, ContinuousEntity.EmptyDynamicEntityCollection, null, -1, persistentId, null, false)
    {
    }

    /// <summary>
    /// The empty override means Reverse leaves Start and End in their current order.
    /// </summary>
    public override void Reverse()
    {
    }

    public override Entity Clone() => new AlignLineEntity(this.Layer, this.Start, this.End, new Guid?(this.PersistentId));
  }
}
