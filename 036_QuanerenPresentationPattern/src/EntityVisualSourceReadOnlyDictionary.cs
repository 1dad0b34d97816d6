/*
 * A read-only view of a two-level map from entity to entity visuals, whose AllRenderDescriptions
 * flattens the render descriptions of every inner visual into one lazy sequence.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Rendering.Elements;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Pattern
{
  public class EntityVisualSourceReadOnlyDictionary : 
    ReadOnlyDictionary<Entity, Dictionary<Entity, EntityVisual>>
  {
    public EntityVisualSourceReadOnlyDictionary(
      IDictionary<Entity, Dictionary<Entity, EntityVisual>> dictionary)
      : base(dictionary)
    {
    }

    public IEnumerable<RenderDescription> AllRenderDescriptions => this.SelectMany(i => i.Value.SelectMany(p => p.Value.RenderDescriptions));
  }
}
