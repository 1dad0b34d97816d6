/*
 * Bundles an entity visual with an old and a new entity; all three are set once by the
 * constructor, kept in readonly fields and exposed through getter-only properties.
 */
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Core.PatternEditing
{
  public class ConcurrentReplaceEntityContainer
  {
    /// <summary>
    /// No argument is checked, so any of the three may be null, and the matching getter then
    /// returns null.
    /// </summary>
    public ConcurrentReplaceEntityContainer(Presentation.Core.VisualModel.EntityVisual visual, Entity oldEntity, Entity newEntity)
    {
      this._oldEntity = oldEntity;
      this._newEntity = newEntity;
      this._visual = visual;
    }

    private readonly Presentation.Core.VisualModel.EntityVisual _visual;

    public Presentation.Core.VisualModel.EntityVisual Visual
    {
      get { return _visual; }
    }

    private readonly Entity _oldEntity;

    public Entity OldEntity
    {
      get { return _oldEntity; }
    }

    private readonly Entity _newEntity;

    public Entity NewEntity
    {
      get { return _newEntity; }
    }

  }
}
