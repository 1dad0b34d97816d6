using System.Collections.Generic;

namespace Quaneren.Core
{
  /// <summary>
  /// Ignores the Size and Depth metadata between the CAD and Match file 
  /// </summary>
  public class CircleToDrillHoleConverter : EntityConverter
  {
    public override bool CanConvert(Entity ent)
    {
      // Only circles convert; the center is all that carries over, so radius is dropped.
      return ent is CircleEntity;
    }

    protected override IEnumerable<Entity> ConvertCore(Entity ent)
    {
      CircleEntity c = ent as CircleEntity;
      // Yields exactly one drill hole per circle.
      var drillHole = new DrillHoleEntity(c.Center);
      yield return drillHole;
    }
  }
}
