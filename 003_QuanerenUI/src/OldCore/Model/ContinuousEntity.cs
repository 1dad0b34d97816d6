/*
 * Base of entities that form one path: subclasses provide its points, length and directions, and
 * this class builds the centre, hit test, bounds and an optional seam on top of them. The seam
 * entity is made lazily from the path and cached. Every seam setting and InvalidateGeometry drops
 * that cache, so the next read of SeamEntity rebuilds it. Dynamic entities are held only as
 * strings and are copied with the entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>
    /// An entity that runs as one path from Start to End. It may carry a seam (a parallel line at
    /// SeamWidth with its own plot type and end styles) and stored dynamic entities (buttons,
    /// notches) kept as PSXML fragments.
    /// </summary>
    [Serializable]
    public abstract class ContinuousEntity : Entity
    {
        private bool _hasSeam;
        /// <summary>
        /// Seam defaults until SetSeam or the setters change them: width 0.25, cut plot type and
        /// extending ends.
        /// </summary>
        private double _seamWidth = 0.25;
        private PlotType _seamPlotType = PlotType.Cut;
        private SeamStyle _startSeamStyle = SeamStyle.Extend;
        private SeamStyle _endSeamStyle = SeamStyle.Extend;
        private List<string> _dynamicEntities = new List<string>();
        /// <summary>
        /// Not serialized, so after deserialization the seam is rebuilt on its first read.
        /// </summary>
        [NonSerialized] private Entity _seamCache;

        protected ContinuousEntity()
        {
        }

        protected ContinuousEntity(ContinuousEntity ent)
            : base(ent)
        {
            _hasSeam = ent._hasSeam;
            _seamWidth = ent._seamWidth;
            _seamPlotType = ent._seamPlotType;
            _startSeamStyle = ent._startSeamStyle;
            _endSeamStyle = ent._endSeamStyle;
            // A new list, so editing the copy's stored dynamic entities leaves the source's list
            // alone. The seam cache is not copied, so the copy builds its own seam.
            _dynamicEntities = new List<string>(ent._dynamicEntities);
        }

        [Browsable(false)]
        public abstract Point2d Start { get; }

        [Browsable(false)]
        public abstract Point2d End { get; }

        /// <summary>Unit direction of travel at the start.</summary>
        [Browsable(false)]
        public abstract Point2d StartVector { get; }

        /// <summary>Unit direction of travel at the end.</summary>
        [Browsable(false)]
        public abstract Point2d EndVector { get; }

        [Category("Data")]
        public abstract double ArcLength { get; }

        public abstract Point2d PointAtDistance(double d);

        public abstract void Reverse();

        public abstract void SplitX(double x, EntityCollection entsLeft, EntityCollection entsRight);

        /// <summary>Points along the path from Start to End, within tolerance of it.</summary>
        public abstract IEnumerable<Point2d> GetPoly(double tolerance);

        public virtual IEnumerable<Point2d> GetReversePoly(double tolerance)
        {
            return GetPoly(tolerance).Reverse();
        }

        /// <summary>The seam: the path moved out by SeamWidth.</summary>
        protected virtual Entity CreateSeamEntity()
        {
            // Takes the path at the default interpolation tolerance and moves it out by SeamWidth.
            // When Expand gives null, no seam entity is made.
            Poly2d poly = new Poly2d(GetPoly(Vals.tolInterpolate)).Expand(SeamWidth, false, false);
            if (poly == null)
                return null;
            return new PolyEntity(poly);
        }

        [Browsable(false)]
        public Entity SeamEntity
        {
            get
            {
                if (!HasSeam)
                    return null;
                if (_seamCache == null)
                {
                    // If creation gives null, the cache stays empty and each later read tries
                    // again.
                    _seamCache = CreateSeamEntity();
                    // The seam takes SeamPlotType once, when it is created. Changing SeamPlotType
                    // clears the cache, so the new type shows on the next read.
                    if (_seamCache != null)
                        _seamCache.PlotType = SeamPlotType;
                }
                return _seamCache;
            }
        }

        [Category("Seam")]
        public override bool HasSeam
        {
            get { return _hasSeam; }
            set
            {
                _hasSeam = value;
                // Each seam setting clears the cache in the same way, so the change shows on the
                // next read of SeamEntity.
                _seamCache = null;
            }
        }

        [Category("Seam")]
        public virtual SeamStyle StartSeamStyle
        {
            get { return _startSeamStyle; }
            set
            {
                _startSeamStyle = value;
                _seamCache = null;
            }
        }

        [Category("Seam")]
        public virtual SeamStyle EndSeamStyle
        {
            get { return _endSeamStyle; }
            set
            {
                _endSeamStyle = value;
                _seamCache = null;
            }
        }

        [Category("Seam")]
        public virtual double SeamWidth
        {
            get { return _seamWidth; }
            set
            {
                _seamWidth = value;
                _seamCache = null;
            }
        }

        [Category("Seam")]
        public PlotType SeamPlotType
        {
            get { return _seamPlotType; }
            set
            {
                _seamPlotType = value;
                _seamCache = null;
            }
        }

        public void SetSeam(double width, PlotType plotType, SeamStyle start, SeamStyle end)
        {
            _seamWidth = width;
            _seamPlotType = plotType;
            _startSeamStyle = start;
            _endSeamStyle = end;
            // The fields are set directly and HasSeam is set last. This clears the cache once and
            // switches the seam on with all four settings in place.
            HasSeam = true;
        }

        [Browsable(false)]
        public bool HasDynamicEntities
        {
            get { return _dynamicEntities.Count > 0; }
        }

        /// <summary>Buttons and notches on the path, kept as the PSXML they were read from.</summary>
        [Browsable(false)]
        public IList<string> DynamicEntityStore
        {
            get { return _dynamicEntities; }
        }

        public override Point2d Center
        {
            // The point halfway along the path by length, not the centre of the bounds. Arcs and
            // ellipses override this with their own centre.
            get { return PointAtDistance(ArcLength / 2); }
        }

        public override void InvalidateGeometry()
        {
            // The seam depends on the path, so it is dropped before the base class does the rest
            // of the invalidation.
            _seamCache = null;
            base.InvalidateGeometry();
        }

        public override bool HitTest(Point2d pt, double radius)
        {
            // The polyline tolerance is a quarter of the radius, so chord error moves the hit
            // boundary by at most that much; a radius of 2 uses a tolerance of 0.5.
            return new Poly2d(GetPoly(radius / 4)).DistanceTo(pt) < radius;
        }

        public override MinMax MinMax
        {
            // Built anew from the polyline on each read.
            get { return new MinMax(GetPoly(Vals.tolInterpolate)); }
        }
    }
}
