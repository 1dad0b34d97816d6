using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>
    /// A pattern piece: entities in its own frame, placed on the sheet by Position and Rotation
    /// (mirrored first when Flipped), with a perimeter for nesting and copies. The perimeter is
    /// either the box round the entities or, when derived, the outline the entities close.
    /// </summary>
    [Serializable]
    public class Pattern : IMinMaxable, ILocation2d, ISelectable, IRectangularBoundsProvider
    {
        private string _name = "";
        private Point2d _position = Point2d.Zero;
        private double _rotation;
        private bool _flipped;
        private int _group;
        [NonSerialized] private bool _selected;
        private NestingConstraints _constraints;
        private PerimOptions _perimOptions = PerimOptions.None;
        private bool _derivedPerim;
        private EntityCollection _entities = new EntityCollection();
        private Poly2d _perimeter = new Poly2d();

        public Pattern()
        {
        }

        public Pattern(Pattern pattern)
        {
            _name = pattern._name;
            _position = pattern._position;
            _rotation = pattern._rotation;
            _flipped = pattern._flipped;
            _group = pattern._group;
            _perimOptions = pattern._perimOptions;
            _derivedPerim = pattern._derivedPerim;
            if (pattern._constraints != null)
                _constraints = new NestingConstraints(pattern._constraints);
            foreach (Entity e in pattern._entities)
                _entities.Add(e.Clone());
            _perimeter = new Poly2d(pattern._perimeter);
        }

        public Pattern Clone()
        {
            return new Pattern(this);
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public Point2d Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public double Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public bool Flipped
        {
            get { return _flipped; }
            set { _flipped = value; }
        }

        /// <summary>Patterns with the same non-zero group number move together.</summary>
        public int Group
        {
            get { return _group; }
            set { _group = value; }
        }

        public bool IsSelected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        public NestingConstraints NestingConstraints
        {
            get { return _constraints; }
            set { _constraints = value; }
        }

        /// <summary>How many copies of the pattern are wanted; one without nesting constraints.</summary>
        public int Quota
        {
            get { return _constraints == null ? 1 : _constraints.Quota; }
            set
            {
                if (_constraints == null)
                    _constraints = new NestingConstraints();
                _constraints.Quota = value;
            }
        }

        /// <summary>How many copies the quota asks for: the quota times its multiplier, one without constraints.</summary>
        public int QuotaTotal
        {
            get { return _constraints == null ? 1 : _constraints.Quota * _constraints.QuotaMultiplier; }
        }

        public PerimOptions PerimOptions
        {
            get { return _perimOptions; }
            set { _perimOptions = value; }
        }

        /// <summary>True when the perimeter is the outline the entities close rather than their box.</summary>
        public bool IsDerivedPerim
        {
            get { return _derivedPerim; }
            set { _derivedPerim = value; }
        }

        public EntityCollection Entities
        {
            get { return _entities; }
        }

        /// <summary>True when the perimeter closes round an area.</summary>
        public bool IsValidPerim
        {
            get { return _perimeter.Count > 3 && _perimeter.Start.IsWithinCircle(_perimeter.End, Vals.PerimeterJoin) && Area > 0; }
        }

        /// <summary>The perimeter in the pattern's own frame.</summary>
        public IEnumerable<Point2d> Perimeter
        {
            get { return _perimeter.AsReadOnly(); }
        }

        /// <summary>Local frame to sheet: mirror when flipped, turn, then move to Position.</summary>
        public ITransform2d PatternTransform
        {
            get
            {
                Transform2d tm = new Transform2d();
                if (_flipped)
                    tm.Scale(-1, 1);
                tm.Rotate(_rotation);
                tm.Translate(_position);
                return tm;
            }
        }

        /// <summary>The bounds of the placed perimeter.</summary>
        public MinMax MinMax
        {
            get
            {
                if (_perimeter.Count == 0)
                    return new MinMax(_position);
                return new MinMax(PatternTransform.Transform(_perimeter));
            }
        }

        public MinMax GetBounds()
        {
            return MinMax;
        }

        /// <summary>The bounds of the entities in the pattern's own frame.</summary>
        public MinMax EntitiesMinMax
        {
            get { return _entities.MinMax; }
        }

        public Point2d Center
        {
            get { return MinMax.Center; }
        }

        public double Area
        {
            get { return _perimeter.Count < 3 ? 0 : Math.Abs(_perimeter.GetArea()); }
        }

        public void Move(Point2d v)
        {
            _position += v;
        }

        /// <summary>Moves the entities so that the centre of their bounds is the pattern's origin, keeping them in place on the sheet.</summary>
        public void CenterPattern()
        {
            Point2d center = EntitiesMinMax.Center;
            Transform2d tm = new Transform2d();
            tm.Translate(-center);
            _entities.Transform(tm);
            _perimeter = new Poly2d(tm.Transform(_perimeter));
            Transform2d place = new Transform2d();
            if (_flipped)
                place.Scale(-1, 1);
            place.Rotate(_rotation);
            _position += place.Transform(center);
        }

        /// <summary>The perimeter is the closed box round the entities.</summary>
        public void MakePerimBox()
        {
            MinMax mm = EntitiesMinMax;
            _perimeter = new Poly2d(mm.Min, new Point2d(mm.Max.X, mm.Min.Y), mm.Max, new Point2d(mm.Min.X, mm.Max.Y), mm.Min);
            _derivedPerim = false;
        }

        /// <summary>
        /// The perimeter is the largest outline the continuous entities close, found by walking
        /// the entities joined end to end from the one with the largest bounds; the box when none
        /// closes.
        /// </summary>
        public void MakePerim()
        {
            List<ContinuousEntity> conts = _entities.OfType<ContinuousEntity>().ToList();
            Poly2d best = null;
            double bestArea = 0;
            if (conts.Count > 0)
            {
                ContinuousEntity outer = conts.OrderByDescending(c => c.MinMax.Width * c.MinMax.Height).First();
                EntityGraph graph = EntityGraph.CreateGraph(conts.Cast<Entity>());
                List<ContinuousEntity> outlines = graph.FindCycles(DirectedEntity.Create(outer)).Cast<ContinuousEntity>().ToList();
                if (outer.IsClosed || outer.Start.DistanceTo(outer.End) < Vals.PerimeterJoin)
                    outlines.Add(outer);
                foreach (ContinuousEntity outline in outlines)
                {
                    Poly2d poly = new Poly2d(outline.GetPoly(Vals.tolInterpolate));
                    if (poly.Count < 3)
                        continue;
                    double area = Math.Abs(poly.GetArea());
                    if (area > bestArea)
                    {
                        best = poly;
                        bestArea = area;
                    }
                }
            }

            if (best == null)
                MakePerimBox();
            else
            {
                if (best.Start != best.End)
                    best.Add(best.Start);
                _perimeter = best;
            }
            _derivedPerim = true;
        }

        /// <summary>True when the sheet point lies within radius of an entity; flipped mirrors the pattern as a flipped copy shows it.</summary>
        public bool HitTest(Point2d pt, bool flipped)
        {
            Transform2d tm = new Transform2d();
            tm.Translate(-_position);
            tm.Rotate(-_rotation);
            if (flipped != _flipped)
                tm.Scale(-1, 1);
            Point2d local = tm.Transform(pt);
            if (_perimeter.Count > 2 && _perimeter.InPolygon(local))
                return true;
            return _entities.Any(e => e.HitTest(local, Vals.valSmall));
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
