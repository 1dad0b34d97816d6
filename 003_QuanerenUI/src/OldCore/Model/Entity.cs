using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>
    /// Base of the old generation's pattern entities: a drawable, selectable, transformable piece
    /// of geometry with its plot attributes (plot type, layer number, alignment).
    /// </summary>
    [Serializable]
    public abstract class Entity : IMinMaxable, ISelectable, IRectangularBoundsProvider
    {
        private string _name = "";
        private PlotType _plotType = PlotType.Plot;
        private bool _closed;
        private int _layer;
        private int _align;
        [NonSerialized] private bool _selected;

        protected Entity()
        {
        }

        protected Entity(Entity ent)
        {
            CopyEntityAttributesFrom(ent);
        }

        [Category("Attributes")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [Category("Attributes")]
        public PlotType PlotType
        {
            get { return _plotType; }
            set { _plotType = value; }
        }

        [Browsable(false)]
        public virtual bool IsClosed
        {
            get { return _closed; }
            set { _closed = value; }
        }

        [Category("Attributes")]
        public int Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        [Browsable(false)]
        public int Align
        {
            get { return _align; }
            set { _align = value; }
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        [Browsable(false)]
        public virtual bool HasSeam
        {
            get { return false; }
            set { }
        }

        [Browsable(false)]
        public virtual Point2d Center
        {
            get { return MinMax.Center; }
        }

        [Browsable(false)]
        public abstract MinMax MinMax { get; }

        public MinMax GetBounds()
        {
            return MinMax;
        }

        [Browsable(false)]
        public abstract Handle[] Handles { get; }

        public abstract Entity Clone();

        public abstract bool HitTest(Point2d pt, double radius);

        /// <summary>The handle nearest the point within radius; null when none is that close.</summary>
        public Handle BestHandleHitTest(Point2d pt, double radius)
        {
            Handle best = null;
            double bestDistance = radius;
            foreach (Handle h in Handles)
            {
                double d = h.Location.DistanceTo(pt);
                if (d <= bestDistance)
                {
                    best = h;
                    bestDistance = d;
                }
            }
            return best;
        }

        /// <summary>The handles a moved handle must not snap to: the other handles of its own entity.</summary>
        public IEnumerable<Handle> IneligibleSnapHandles(Handle moved)
        {
            return Handles.Where(h => h != moved);
        }

        /// <summary>Moves the entity through the transform; false when it could not follow exactly.</summary>
        public virtual bool Transform(ITransform2d tm)
        {
            InvalidateGeometry();
            return true;
        }

        public event EventHandler GeometryChanged;

        /// <summary>Drops whatever was worked out from the geometry and tells the listeners.</summary>
        public virtual void InvalidateGeometry()
        {
            EventHandler handler = GeometryChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Takes the name and plot attributes, not the geometry.</summary>
        public void CopyEntityAttributesFrom(Entity ent)
        {
            _name = ent._name;
            _plotType = ent._plotType;
            _layer = ent._layer;
            _align = ent._align;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? GetType().Name : Name;
        }
    }
}
