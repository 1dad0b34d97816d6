/*
 * A serializable closed rectangle entity defined by a start corner A, a width along the Rotation
 * angle in radians, a height and a winding direction. Alongside these fields it keeps a PolyEntity
 * built from the rectangle's outline, and most queries, splits, intersections and notch lookups
 * are handed to that cached poly. Every change to the defining fields must be followed by
 * GeneratePoly, as the constructor, Transform, deserialization and FixPs8Version do, or the cache
 * goes stale. Transform works the other way round: it moves the cached poly and then re-derives
 * every field from its vertices, and Reverse relies on this.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Mathematics;
using System.Runtime.Serialization;
using static Quaneren.Core.Geometry.ContinuousGeometry;

namespace Quaneren.Core.Entities
{
    [Serializable]
    [DataContract(Name = "Rectangle", Namespace = "http://quaneren.com/xml/entities")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RectangleEntity : ContinuousEntity
    {
        /// <summary>
        /// Cached outline of the rectangle; it is not a DataMember, so it exists only after the
        /// constructor or OnDeserialized has built it.
        /// </summary>
        PolyEntity _polyEntity;

        public RectangleEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Seam seam, ReadOnlyCollection<DynamicEntity> dynamicEntities,
                               Point2d a, PositiveDouble width, PositiveDouble height, double rotation, CircularDirection direction = CircularDirection.Counterclockwise, 
                               ExtensionStyleContainer extensionStyles = null, int order = -1, Guid? persistentId = null, string partTemplateId = null, bool excludeFromPerimeter = false)
            : base(layer, secondaryLayers, seam, dynamicEntities, extensionStyles: extensionStyles, order: order, persistentId: persistentId, partTemplateId: partTemplateId, excludeFromPerimeter: excludeFromPerimeter)
        {
            A = a;
            Width = width;
            Height = height;
            Rotation = rotation;
            Direction = direction;

            // The cache is built here and not through GeneratePoly, and it is in place before the
            // notch update runs.
            AsPoly = new PolyEntity(Layer, SecondaryLayers, GetPoly(new PositiveDouble(0.001)), _seam, DynamicEntities, extensionStyles: extensionStyles,
                                    persistentId: PersistentId, partTemplateId: PartTemplateId, excludeFromPerimeter: ExcludeFromPerimeter);

            UpdateNotchesFromGeometryChange();
        }

        [DataMember]
        public Point2d A { get; private set; }

        public Point2d B
        {
            get
            {
                // The height edge leaves A at 90 degrees to Rotation, turning left for
                // counterclockwise and right for clockwise. Example: A=(0,0), Rotation 0, Width 4,
                // Height 2 gives (4,2) counterclockwise and (4,-2) clockwise, the third vertex of
                // GetPoly.
                var aDashAngle = Direction == CircularDirection.Counterclockwise ? Rotation + (Math.PI/2) : Rotation - (Math.PI/2);
                var x = Math.Cos(Rotation)*Width + Math.Cos(aDashAngle)*Height + A.X;
                var y = Math.Sin(Rotation)*Width + Math.Sin(aDashAngle)*Height + A.Y;
                return new Point2d(x, y);
            }
        }

        public Point2d C => A + new Point2d(Width, 0).Rotate(Rotation);

        /// <summary>
        /// Unlike B, this ignores Direction and always offsets A by Height at Rotation plus 90
        /// degrees.
        /// </summary>
        public Point2d D => A + new Point2d(0, Height).Rotate(Rotation);

        [DataMember]
        public double Rotation { get; private set; }

        [DataMember]
        public CircularDirection Direction { get; private set; }

        [DataMember]
        public PositiveDouble Width { get; private set; }

        [DataMember]
        public PositiveDouble Height { get; private set; }

        public override Entity Clone()
        {
            return MakeClonedEntity(PersistentId);
        }

        protected override Entity MakeClonedEntity(Guid persistentId)
        {
            // The seam is cloned rather than shared, and the copy gets the persistent id supplied
            // by the caller.
            return With(seam: Seam?.Clone(), persistentId: persistentId);
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            // DataContract deserialization does not run the constructor, so the cache is rebuilt
            // here from the deserialized fields.
            GeneratePoly();
        }

        public override bool Transform(ITransform2d tm)
        {
            // AsPoly returns a clone, so the cache is left untouched while the transformed copy is
            // read back into the fields.
            var tmpPoly = AsPoly.Geometry;
            tmpPoly = (Poly2d)tmpPoly.Transform(tm).Result;

            A = tmpPoly.Start;

            // Width is recovered as the length of the first transformed edge and Height as the
            // length of the second. Each is clamped to 0.01 so that a degenerate transform such as
            // a zero scale still yields a positive size.
            var edge0Length = (tmpPoly[1] - A).Abs();
            // Corner cases where the edge length got too small:
            if (edge0Length < 0.01)
            {
                edge0Length = 0.01;
            }
            Width = new PositiveDouble(edge0Length);

            var edge1Length = (tmpPoly[2] - tmpPoly[1]).Abs();
            // Corner cases where the edge length got too small:
            if (edge1Length < 0.01)
            {
                edge1Length = 0.01;
            }
            Height = new PositiveDouble(edge1Length);

            // A mirroring transform flips the sign of the area, which turns a counterclockwise
            // rectangle into a clockwise one.
            Direction = tmpPoly.GetSignedArea() > 0 ? CircularDirection.Counterclockwise : CircularDirection.Clockwise;

            try
            {
                // Rotation is the angle of the first edge. If that edge has zero length, the
                // second edge's angle less 90 degrees is used, kept within range by
                // ConstrainAngle.
                Rotation = ((tmpPoly[1] - A).Abs() > 0)
                    ? (tmpPoly[1] - tmpPoly[0]).Angle
                    : DoubleExtensions.ConstrainAngle((tmpPoly[2] - tmpPoly[1]).Angle - (Math.PI / 2));
            }
            catch
            {
                // When rotating it can happen that a cylinders poly is only one big point, it will have a 0-Angle-Vector as well. So just ignore it and python can rotate it to be correct.
                Rotation = 0;
            }

            // Fields are now final, so the cache is rebuilt from them before notches are updated.
            // The method always reports success.
            GeneratePoly();
            UpdateNotchesFromGeometryChange();

            return true;
        }

        public override RectangularBounds GetBounds()
        {
            return _polyEntity.GetBounds();
        }

        #region Geometry

        public override Point2d Start => A;
        public override Point2d End => A;

        public override double GetArcLength()
        {
            // Computed from the fields instead of the poly, e.g. Width 4 and Height 2 give 12.
            return 2.0 * Width + 2.0 * Height;
        }

        public override double GetArcLength(Interval<double> range)
        {
            return _polyEntity.GetArcLength(range);
        }

        public override bool EqualWithTolerance(ContinuousEntity other, double tolerance = 0.011)
        {
            // Only another rectangle can match; the two vertex outlines are then compared within
            // the tolerance.
            var otherRect = other as RectangleEntity;
            if (otherRect == null)
            {
                return false;
            }
            return _polyEntity.Geometry.EqualWithTolerance(otherRect._polyEntity.Geometry, tolerance);
        }

        public override Point2d EndVector => _polyEntity.EndVector;
        public override Point2d StartVector => _polyEntity.StartVector;

        #endregion

        #region Get Geometry

        public override bool IsClosed => true;

        /// <summary>
        /// The tolerance is ignored because the outline is exact. Five vertices start and end at
        /// the local origin, with the height side on +y for counterclockwise and on -y for
        /// clockwise. Rotation and A are then applied through one transform.
        /// </summary>
        public sealed override Poly2d GetPoly(PositiveDouble tolerance)
        {
            var transform2d = new Transform2d();
            transform2d.Rotate(Rotation);
            transform2d.Translate(A);

            Poly2d poly2d;
            switch (Direction)
            {
                case CircularDirection.Counterclockwise:
                    poly2d = new Poly2d
                    {
                        new Point2d(0, 0),
                        new Point2d(Width, 0),
                        new Point2d(Width, Height),
                        new Point2d(0, Height),
                        new Point2d(0, 0)
                    };
                    break;
                default:
                    poly2d = new Poly2d
                    {
                        new Point2d(0, 0),
                        new Point2d(Width, 0),
                        new Point2d(Width, -Height),
                        new Point2d(0, -Height),
                        new Point2d(0, 0)
                    };
                    break;
            }

            return (Poly2d)poly2d.Transform(transform2d).Result;
        }

        public override Poly2d GetExternalPoly(PositiveDouble tolerance)
        {
            return GetPoly(tolerance);
        }

        public override Poly2d GetInterpolatedPoly(double interpolationDistance = 0.001)
        {
            // interpolationDistance is ignored because straight edges need no extra points.
            return GetPoly(new PositiveDouble(0.00001));
        }

        /// <summary>
        /// The getter hands out a clone, so callers may change the result without touching the
        /// cache. The setter replaces the cache outright.
        /// </summary>
        public PolyEntity AsPoly { get { return (PolyEntity)_polyEntity.Clone(); } private set { _polyEntity = value; } }

        void GeneratePoly()
        {
            AsPoly = new PolyEntity(Layer,
                SecondaryLayers,
                GetPoly(new PositiveDouble(0.001)),
                _seam,
                DynamicEntities,
                ExtensionStyles,
                persistentId: PersistentId,
                partTemplateId: PartTemplateId,
                excludeFromPerimeter: ExcludeFromPerimeter);
        }

        public override Point2d GetPointAtDistance(double d, double tolerance = 0.005)
        {
            return _polyEntity.GetPointAtDistance(d, tolerance);
        }

        public override Line2d GetPerpendicularLineAtPoint(Point2d point, double length)
        {
            return _polyEntity.Geometry.GetPerpendicularLineAtPoint(point, length);
        }

        #endregion

        #region Split

        public override SplitXEntityCollection SplitX(double x)
        {
            return _polyEntity.SplitX(x);
        }

        public override EntitySplitResult SplitAtIntersections(CurveEntity other, double tolerance)
        {
            return _polyEntity.SplitAtIntersections(other, tolerance);
        }

        public override EntitySplitResult SplitAtIntersections(PolyEntity other, double tolerance)
        {
            return _polyEntity.SplitAtIntersections(other, tolerance);
        }

        public override EntitySplitResult SplitAtIntersections(LineEntity other, double tolerance)
        {
            return _polyEntity.SplitAtIntersections(other, tolerance);
        }

        #endregion

        #region Modify

        public override void Reverse()
        {
            // The reversed copy is stored as the cache, and an identity Transform then re-derives
            // the fields from the new vertex order. Example: if a 4 by 2 counterclockwise
            // rectangle at the origin has its vertices reversed to (0,0),(0,2),(4,2),(4,0),
            // Transform yields Width 2, Height 4, Rotation 90 degrees and Clockwise.
            var reversedPoly = AsPoly;
            reversedPoly.Reverse();
            AsPoly = reversedPoly;

            // We want to keep A as Start, we should rotate around Start
            var tm = new Transform2d();
            Transform(tm);

            // A seam whose two end styles are equal reads the same either way, so it is left as
            // is.
            if (HasSeam && _seam.StartStyle != _seam.EndStyle)
            {
                _seam = _seam.Reverse();
            }

            // Dynamic entities are remapped over the full perimeter length of the reversed
            // outline.
            ReverseDynamicEntities(reversedPoly.GetArcLength());
        }

        public override void ReverseForFlip()
        {
            Reverse();
        }

        public override ContinuousEntity GetSeamEntity()
        {
            return _polyEntity.GetSeamEntity();
        }
        #endregion

        #region Extensions

        /// <summary>
        /// The extension length is ignored and an unchanged copy is returned.
        /// </summary>
        public override ContinuousEntity WithHeelExtension(double extensionLength)
        {
            // Not Supported
            return (ContinuousEntity)Clone();
        }

        public override ContinuousEntity WithToeExtension(double extensionLength)
        {
            // Not supported
            return (ContinuousEntity)Clone();
        }

        public override ContinuousEntity WithExtensions(double heelExtension, double toeExtension)
        {
            // Not supported
            return (ContinuousEntity)Clone();
        }

        #endregion

        #region Intersections

        protected override IEnumerable<Point2d> GetIntersectionPointsCore(ContinuousEntity intersecter, double tolerance, IntersectionStyle intersectionStyle)
        {
            // intersectionStyle is not passed on; only the intersecter and the tolerance reach the
            // poly.
            return _polyEntity.GetIntersectionPoints(intersecter, tolerance);
        }
        #endregion

        #region Notches

        public override Position GetPosition(Notch notch)
        {
            return _polyEntity.GetPosition(notch);
        }

        public override double GetNotchDistance(Point2d point)
        {
            return AsPoly.GetNotchDistance(point);
        }

        public override Point2d ClosestCurvePoint(Point2d point)
        {
            return _polyEntity.ClosestCurvePoint(point);
        }
        #endregion

        public override IEnumerable<ContinuousEntity> GetSimpleEntities(PositiveDouble maximumDeviation)
        {
            // A single clone of the outline is yielded, whatever maximumDeviation is.
            yield return AsPoly;
        }

        protected override bool IsValidWithMinimum(double minimumLength)
        {
            // Both sides must reach the minimum, e.g. 5 by 0.5 with a minimum of 1 fails.
            return Width >= minimumLength && Height >= minimumLength;
        }

        public override Entity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, int? order = null, Guid? persistentId = null, string partTemplateId = null)
        {
            // Nulls passed here fall through to the full overload, which replaces them with the
            // current values.
            return With(layer, secondaryLayers, _seam, DynamicEntities, A, Width, Height, Rotation, Direction, ExtensionStyles, order, persistentId, partTemplateId, ExcludeFromPerimeter);
        }

        public override ContinuousEntity With(Layer layer = null, Seam seam = null, ReadOnlyCollection<DynamicEntity> dynamicEntities = null, bool? excludeFromPerimeter = null, ExtensionStyleContainer extensionStyles = null, Guid? persistentId = null)
        {
            return With(layer ?? Layer, SecondaryLayers, seam, dynamicEntities, A, Width, Height, Rotation, Direction, extensionStyles, Order, persistentId, PartTemplateId, excludeFromPerimeter);
        }

        public RectangleEntity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, Seam seam = null, ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                                    Point2d? a = null, PositiveDouble? width = null, PositiveDouble? height = null, double? rotation = null, CircularDirection? direction = null,
                                    ExtensionStyleContainer extensionStyles = null, int? order = null, Guid? persistentId = null, string partTemplateId = null, bool? excludeFromPerimeter = null)
        {
            // Each null argument keeps the current value, so no field can be cleared this way. The
            // constructor rebuilds the cached poly and notches for the new entity.
            return new RectangleEntity(layer ?? Layer, secondaryLayers ?? SecondaryLayers, seam ?? _seam, dynamicEntities ?? DynamicEntities, a ?? A, width ?? Width, height ?? Height, rotation ?? Rotation, direction ?? Direction, extensionStyles ?? ExtensionStyles, order ?? Order, persistentId ?? PersistentId, partTemplateId ?? PartTemplateId, excludeFromPerimeter ?? ExcludeFromPerimeter);
        }

        /// <summary>
        /// Prior to Version 11.2.5 (PS8) always generated Counter-Clockwise rectangles, now all rectangles
        /// take their orientation from the python side.
        /// </summary>
        public void FixPs8Version()
        {
            // Counterclockwise rectangles are left unchanged. For clockwise ones the sides are
            // swapped and a quarter turn is added while Direction stays clockwise, e.g. Width 4,
            // Height 2, Rotation 0 becomes Width 2, Height 4, Rotation 90 degrees, and then the
            // cache is rebuilt.
            if (Direction == CircularDirection.Clockwise)
            {
                var newWidth = Height;
                var newHeight = Width;
                var newRotation = DoubleExtensions.ConstrainAngle(Rotation + (Math.PI / 2));
                Height = newHeight;
                Width = newWidth;
                Rotation = newRotation;
                GeneratePoly();
            }
        }
    }
}
