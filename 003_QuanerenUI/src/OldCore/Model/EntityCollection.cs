using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>The entities of a pattern, with their selection and common bounds.</summary>
    [Serializable]
    public class EntityCollection : List<Entity>
    {
        public EntityCollection()
        {
        }

        public EntityCollection(IEnumerable<Entity> entities)
            : base(entities)
        {
        }

        public IEnumerable<Entity> Selected
        {
            get { return this.Where(e => e.IsSelected); }
        }

        public void ClearSelection()
        {
            Select((Entity)null);
        }

        public event EventHandler SelectionChanged;

        /// <summary>Selects only the entity; null clears the selection. True when the selection changed.</summary>
        public bool Select(Entity entity)
        {
            return Select(entity, SelectionStyle.Single);
        }

        /// <summary>
        /// Changes the selection by the style: Single selects only the entity, First does the same
        /// unless it is already selected (so a selection can be dragged), Toggle flips the entity
        /// and Add adds it. True when the selection changed.
        /// </summary>
        public bool Select(Entity entity, SelectionStyle style)
        {
            bool changed = false;
            if (style == SelectionStyle.First && entity != null && entity.IsSelected)
                return false;
            if (style == SelectionStyle.Single || style == SelectionStyle.First || entity == null)
            {
                foreach (Entity e in this)
                {
                    if (e != entity && e.IsSelected)
                    {
                        e.IsSelected = false;
                        changed = true;
                    }
                }
            }
            if (entity != null)
            {
                bool selected = style == SelectionStyle.Toggle ? !entity.IsSelected : true;
                if (entity.IsSelected != selected)
                {
                    entity.IsSelected = selected;
                    changed = true;
                }
            }
            if (changed)
            {
                EventHandler handler = SelectionChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
            return changed;
        }

        /// <summary>The entities within radius of the point, in list order.</summary>
        public IEnumerable<Entity> HitTest(Point2d pt, double radius)
        {
            return this.Where(e => e.HitTest(pt, radius)).ToList();
        }

        /// <summary>The handles of the selected entities within radius of the point.</summary>
        public IEnumerable<Handle> HandleHitTest(Point2d pt, double radius)
        {
            return Selected.SelectMany(e => e.Handles).Where(h => h.Location.DistanceTo(pt) <= radius).ToList();
        }

        /// <summary>The bounds of all entities; an empty box at the origin when there are none.</summary>
        public MinMax MinMax
        {
            get
            {
                if (Count == 0)
                    return new MinMax();
                return new MinMax(this.SelectMany(e => new[] { e.MinMax.Min, e.MinMax.Max }));
            }
        }

        public void Transform(ITransform2d tm)
        {
            foreach (Entity e in this)
                e.Transform(tm);
        }
    }
}
