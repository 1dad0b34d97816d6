/*
 * Keeps the preview visuals that it asked the host to create, so that they can be removed one at a
 * time or all together. A lock guards the list in Add, Remove and ClearAll. ReplaceSet clears and
 * then adds in two separately locked steps.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling
{
  using Quaneren.Core.Entities;
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;

  using Quaneren.Presentation.Core.VisualModel;

  public class PreviewManager
  {
    private readonly IToolHost _host;
    private readonly List<EntityVisual> _visuals;
    /// <summary>
    /// A read-only wrapper over the same list: it shows later additions and removals, but callers
    /// cannot modify the list through it.
    /// </summary>
    private readonly ReadOnlyCollection<EntityVisual> _visualsBacker;
    private readonly object _visualsLock;

    public PreviewManager(IToolHost host)
    {
      if (host == null)
      {
        throw new NullReferenceException("A required dependency was null.");
      }

      _host = host;
      _visuals = new List<EntityVisual>();
      _visualsBacker = new ReadOnlyCollection<EntityVisual>(_visuals);
      _visualsLock = new object();
    }

    public void Add(Entity entity)
    {
      lock (_visualsLock)
      {
        // The host creates the preview visual, and the returned visual is recorded so it can be
        // removed later.
        _visuals.Add(_host.AddPreview(entity, true));
      }
    }

    public void Add(IEnumerable<Entity> entities)
    {
      lock (_visualsLock)
      {
        foreach (var entity in entities)
        {
          _visuals.Add(_host.AddPreview(entity, true));
        }
      }
    }

    public void ReplaceSet(IEnumerable<Entity> entities)
    {
      this.ClearAll();
      this.Add(entities);
    }

    public void Remove(EntityVisual visual)
    {
      lock (_visualsLock)
      {
        // The visual is removed from the host as well as from the list.
        _host.RemovePreview(visual);
        _visuals.Remove(visual);
      }
    }

    public void ClearAll()
    {
      lock (_visualsLock)
      {
        // Every tracked preview is removed from the host before the list is emptied.
        foreach (var visual in _visuals)
        {
          _host.RemovePreview(visual);
        }

        _visuals.Clear();
      }
    }

    public ReadOnlyCollection<EntityVisual> Visuals
    {
      get
      {
        return _visualsBacker;
      }
    }
  }
}
