/*
 * Turns PostScript path operators into Quaneren entities. Move, line, curve and arc calls build or
 * extend a current entity, and each assignment to CurrentEntity appends it to CurrentPath.
 * ClosePath copies the finished path into Entities and adds a closing line, and Clip moves the
 * path's entities onto the reference layer. CurrentPoint carries the end of each segment to the
 * next call, so every new segment starts where the previous one stopped.
 */
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Conversion.PostScript.Graphics
{
    using Project = Quaneren.Core.Project;
    public class Core4Graphics : PostScriptGraphics
    {
        /// <summary>
        /// Output collection; in this class entities are added to it only by ClosePath, and Clip
        /// replaces entries in it.
        /// </summary>
        private EntityCollection _entities;
        /// <summary>
        /// Segments of the path being built; every non-null assignment to CurrentEntity appends
        /// here.
        /// </summary>
        private List<Entity> _path;
        private Entity _entity;

        public PostScriptImportOptions Options { get; private set; }

        public Core4Graphics(PostScriptImportOptions options)
        {
            Options = options;
            CurrentMatrix = null;
        }

        public override PostScriptMatrix DefaultMatrix
        {
            get
            {
                PostScriptMatrix m = new PostScriptMatrix();
                // Scales x and y by 1/72 with no offset, so the point (144, 72) maps to (2, 1).
                m.Transform.Data = new double[,] { { 1 / 72.0, 0, 0 }, { 0, 1 / 72.0, 0 }, { 0, 0, 1 } };
                return m;
            }
        }

        public override PostScriptGraphicsState CurrentState
        {
            // Each read wraps CurrentMatrix in a new state object, while a write copies the
            // transform into the existing CurrentMatrix instead of replacing it.
            get { return new PostScriptCore4GraphicsState(this.CurrentMatrix); }
            set { this.CurrentMatrix.Set(value.Transform); }
        }

        public EntityCollection Entities
        {
            get { return _entities ?? (_entities = new EntityCollection()); }
            set
            {
                // The collection instance is never swapped: assigning clears it and copies the
                // items in, and assigning null just leaves it empty.
                Entities.Clear();
                if (value == null)
                    return;
                Entities.AddRange(value);
            }
        }

        public List<Entity> CurrentPath
        {
            get { return _path ?? (_path = new List<Entity>()); }
            set
            {
                // Same pattern as Entities: assigning null empties the list but keeps the same
                // instance.
                CurrentPath.Clear();
                if (value == null)
                    return;
                CurrentPath.AddRange(value);
            }
        }

        public Entity CurrentEntity
        {
            get { return _entity; }
            set
            {
                // Null only clears the field and leaves CurrentPath untouched; MoveToD and the
                // elliptical arcs rely on this to start a fresh entity.
                _entity = value;
                if (_entity == null)
                    return;
                if (this.CurrentPath.Any())
                {
                    var staticEntity1 = this.CurrentPath.Last() as ContinuousEntity;
                    if (staticEntity1 != null)
                    {
                        var staticEntity2 = _entity as ContinuousEntity;
                        if (staticEntity2 != null)
                        {
                            // LineToD and CurveToD reassign the entity each time they grow it.
                            // Because the old and new versions share a start point, the older one
                            // is dropped here. For example, a polyline (0,0)-(1,0) extended to
                            // (2,0) replaces its shorter self rather than being listed twice.
                            if (staticEntity1.Start.IsWithinCircle(staticEntity2.Start, 0.01))
                                this.CurrentPath.Remove(this.CurrentPath.Last());
                        }
                    }
                }

                this.CurrentPath.Add(_entity);
            }
        }

        public override void Reset()
        {
            this.CurrentMatrix = null;
        }

        public override void MoveToD(Point2d pt)
        {
            // A point outside PatternBounds is ignored entirely, and both the path and the current
            // point stay as they were.
            if (!PointIsValid(pt, PatternBounds))
                return;
            // The path built so far is discarded without reaching Entities unless ClosePath
            // already copied it.
            CurrentPath.Clear();
            this.CurrentEntity = null;
            this.CurrentPoint = pt;
        }

        public override void LineToD(Point2d pt)
        {
            // Also skips zero-length segments that end within 0.01 of the current point.
            if (!PointIsValid(pt, PatternBounds) || pt.IsWithinCircle(this.CurrentPoint, 0.01))
                return;

            var polyEntity = CurrentEntity as PolyEntity;
            if (polyEntity == null)
            {
                // Starts a new polyline at CurrentPoint whenever the current entity is something
                // else, such as a Bezier group or an arc.
                polyEntity = new PolyEntity(Project.DefaultPlotLayer, Project.DefaultSecondaryLayers, new Poly2d(new Point2d[] { CurrentPoint }), null, new DynamicEntityCollection().AsReadOnly());
                CurrentEntity = polyEntity;
            }
            var geometry = polyEntity.Geometry;
            geometry.Add(pt);
            // Going through the CurrentEntity setter lets it swap the previous version of this
            // polyline in CurrentPath for the extended one.
            CurrentEntity = polyEntity.With(geometry: geometry);
            this.CurrentPoint = pt;
        }

        public override void CurveToD(Point2d pt1, Point2d pt2, Point2d pt3)
        {
            // Only the end point is tested against PatternBounds; the two control points may lie
            // outside.
            if (!PointIsValid(pt3, PatternBounds))
                return;
            Bezier2d bezier2d = new Bezier2d(new Point2d[] { CurrentPoint, pt1, pt2, pt3 });

            if (CurrentEntity is BezierGroupEntity)
            {
                BezierGroupEntity staticEntity = (BezierGroupEntity)CurrentEntity;
                List<Curve2d> list = staticEntity.Geometry.Curves.ToList();
                list.Add(bezier2d);
                // Appends the new curve to the existing group so that consecutive curveto calls
                // stay one entity.
                CurrentEntity = staticEntity.WithGeometry(new BezierGroup2d(list.Cast<Bezier2d>()));
            }
            else
            {
                CurrentEntity = new BezierGroupEntity(
                      Project.DefaultPlotLayer,
                      Project.DefaultSecondaryLayers,
                      bezier2d,
                      null,
                      new DynamicEntityCollection().AsReadOnly());
            }
            this.CurrentPoint = pt3;
        }

        /// <summary>
        /// Returns true when the entity has at most one control point.
        /// </summary>
        public bool CheckSegment(BezierEntity current)
        {
            int count = current.ControlPoints.Count();
            if (count <= 1)
                return true;
            return false;
        }

        public override void ArcNd(Point2d pt, double r, double ts, double te)
        {
            // Angles arrive in radians; arcn runs clockwise from ts down to te, a negative sweep.
            var entity = new ArcEntity(
                       Project.DefaultPlotLayer,
                       Project.DefaultSecondaryLayers,
                       new Arc2d(pt, r, ts, te - ts),
                       null,
                       new DynamicEntityCollection().AsReadOnly());
            // If the arc does not begin at the current point, a straight connector to the arc's
            // start is added first, as PostScript's arc does.
            Point2d start = entity.Start;

            if (!PointIsValid(start, PatternBounds))
                return;
            // Exact comparison, unlike the 0.01 tolerance that LineToD uses.
            if (start != CurrentPoint)
            {
                if (!(CurrentEntity is PolyEntity))
                    CurrentEntity = new PolyEntity(
                        Project.DefaultPlotLayer,
                        Project.DefaultSecondaryLayers,
                        new Poly2d(new Point2d[] { CurrentPoint }),
                        null,
                        new DynamicEntityCollection().AsReadOnly());
                var polyEntity = (PolyEntity)CurrentEntity;
                var geometry = polyEntity.Geometry;
                geometry.Add(start);
                CurrentEntity = polyEntity.With(geometry: geometry);
            }
            // Assigned after the connector, and because the two entities start at different
            // points, the setter keeps both in CurrentPath.
            CurrentEntity = entity;
            CurrentPoint = entity.End;
        }

        public override void ArcD(Point2d pt, double r, double ts, double te)
        {
            // Follows the same steps as ArcNd; arc runs counterclockwise from ts up to te.
            var entity = new ArcEntity(
                Project.DefaultPlotLayer,
                Project.DefaultSecondaryLayers,
                new Arc2d(pt, r, ts, te - ts),
                null,
                new DynamicEntityCollection().AsReadOnly());
            Point2d start = entity.Start;

            if (!PointIsValid(start, PatternBounds))
                return;
            if (start != CurrentPoint)
            {
                if (!(CurrentEntity is PolyEntity))
                    CurrentEntity = new PolyEntity(
                        Project.DefaultPlotLayer,
                        Project.DefaultSecondaryLayers,
                        new Poly2d(new Point2d[] { CurrentPoint }),
                        null,
                        new DynamicEntityCollection().AsReadOnly());
                var polyEntity = (PolyEntity)CurrentEntity;
                var geometry = polyEntity.Geometry;
                geometry.Add(start);
                CurrentEntity = polyEntity.With(geometry: geometry);
            }
            CurrentEntity = entity;
            CurrentPoint = entity.End;
        }

        public override void EllipseArcNd(Point2d pt, Point2d pts, Point2d pte)
        {
            if (!PointIsValid(pts, PatternBounds))
                return;
            if (pts != this.CurrentPoint)
            {
                if (!(this.CurrentEntity is PolyEntity))
                    this.CurrentEntity = (Entity)new PolyEntity(Project.DefaultPlotLayer, Project.DefaultSecondaryLayers, new Poly2d(new Point2d[]
          {
            this.CurrentPoint
          }), (Seam)null, new DynamicEntityCollection().AsReadOnly());
                PolyEntity polyEntity = (PolyEntity)this.CurrentEntity;
                Poly2d geometry = polyEntity.Geometry;
                geometry.Add(pts);
                this.CurrentEntity = (Entity)polyEntity.With(geometry: geometry);
            }
            // Only the connector to pts is kept; no arc entity is created.
            ImportLog.WriteLine("Elliptical arcs not implemented yet!");
            // Cleared so that a following LineToD starts a new polyline at pte instead of
            // extending the connector.
            this.CurrentEntity = (Entity)null;
            this.CurrentPoint = pte;
        }
        public override void EllipseArcD(Point2d pt, Point2d pts, Point2d pte)
        {
            if (!PointIsValid(pts, PatternBounds))
                return;
            if (pts != this.CurrentPoint)
            {
                if (!(this.CurrentEntity is PolyEntity))
                    this.CurrentEntity = (Entity)new PolyEntity(Project.DefaultPlotLayer, Project.DefaultSecondaryLayers, new Poly2d(new Point2d[]
          {
            this.CurrentPoint
          }), (Seam)null, new DynamicEntityCollection().AsReadOnly());
                PolyEntity polyEntity = (PolyEntity)this.CurrentEntity;
                Poly2d geometry = polyEntity.Geometry;
                geometry.Add(pts);
                this.CurrentEntity = (Entity)polyEntity.With(geometry: geometry);
            }
            ImportLog.WriteLine("Elliptical arcs not implemented yet!");
            this.CurrentEntity = (Entity)null;
            this.CurrentPoint = pte;
        }
        public override void ClosePath()
        {
            // Copies the path into Entities, skips degenerate pieces, and then adds a closing line
            // if the end is away from the start.
            if (!CurrentPath.Any())
                return;
            var staticEntity1 = this.CurrentPath[0] as ContinuousEntity;
            // A path whose first entity is not continuous is left uncopied.
            if (staticEntity1 == null)
                return;
            foreach (Entity entity in this.CurrentPath)
            {
                var polyEntity = entity as PolyEntity;
                if (polyEntity != null && polyEntity.Points.Count() == 2)
                {
                    // Two-point polylines shorter than 0.1 are treated as noise and left out of
                    // Entities.
                    if (polyEntity.Start.IsWithinCircle(polyEntity.End, 0.1))
                        continue;
                }
                this.Entities.Add(entity);
            }
            if (staticEntity1 is PolyEntity || staticEntity1 is ArcEntity || (staticEntity1 is BezierEntity || staticEntity1 is BezierGroupEntity))
            {
                // Already closed: the current point lies within 0.011 of the first entity's start,
                // so no closing line is added.
                if (this.CurrentPoint.IsWithinCircle(staticEntity1.Start, 0.011))
                    return;
            }
            else
                throw new NotSupportedException(string.Format("This entity type is not supported for ClosePath: {0}", staticEntity1.GetType()));
            Poly2d Points = new Poly2d
      {
        this.CurrentPoint
      };
            Points.Add(staticEntity1.Start);
            // Setting CurrentEntity also appends the closing line to CurrentPath, so a later Clip
            // sees it too.
            this.CurrentEntity = new PolyEntity(Project.DefaultPlotLayer, Project.DefaultSecondaryLayers, Points, null, new DynamicEntityCollection().AsReadOnly());
            this.Entities.Add(this.CurrentEntity);
        }
        public override void NewPath()
        {
            // Clears the path and puts the current point back at the origin; Entities keeps
            // everything collected so far.
            this.CurrentPath = null;
            this.CurrentPoint = Point2d.Zero;
        }

        /// <summary>
        /// No output here; the geometry only reaches Entities through ClosePath.
        /// </summary>
        public override void Fill()
        {
        }

        public override void Stroke()
        {
        }

        public override void Clip()
        {
            // Entities of the clip path are moved to the reference layer, also where ClosePath has
            // already copied them into Entities.
            var plotted = this.CurrentPath.ToList();
            Core4Graphics.SetPlotType(this.CurrentPath, Project.DefaultReferenceLayer);
            for (int index = 0; index < plotted.Count; ++index)
            {
                int at = this.Entities.IndexOf(plotted[index]);
                if (at >= 0)
                    this.Entities[at] = this.CurrentPath[index];
            }
            ImportLog.WriteLine("Clipping not implemented!");
        }

        public override void ClipPath()
        {
            ImportLog.WriteLine("Clipping not implemented!");
        }

        /// <summary>
        /// Replaces each list element in place with the result of With(layer).
        /// </summary>
        public static void SetPlotType(List<Entity> alEnts, Layer layer)
        {
            for (int index = 0; index < alEnts.Count; ++index)
                alEnts[index] = (Entity)alEnts[index].With(layer);
        }
    }
}
