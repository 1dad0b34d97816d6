/*
 * Wraps an Arc2d in an editable entity that also carries layers, a seam, dynamic entities and
 * extension styles. The geometry is never edited in place: each property setter and Transform
 * swaps _geometry for a new arc, and setters raise change notifications for both Geometry and the
 * property they changed. The With overloads all end in the last one, which builds a new ArcEntity
 * and takes any argument left null from the current entity. The constructors and Transform
 * recompute notches after they store the arc. Reverse and GetSeamEntity keep the seam and dynamic
 * entities consistent with the arc's direction.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using static System.Math;
using Arc = Quaneren.Core.Geometry.Arc2d;
using Point = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Core.Entities;

[Serializable]
[DataContract(Name = "Arc", Namespace = "http://entities.example/xml/entities")]
[DebuggerDisplay("{DebuggerDisplay,nq}")]
[System.Reflection.Obfuscation(Exclude = true)]
public class ArcEntity : CurveEntity
{
    /// <summary>
    /// The current arc; it is replaced whole on every change. Each property setter builds a default
    /// arc if this is still null.
    /// </summary>
    Arc _geometry;

    public ArcEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers,
                     Arc arc, Seam seam, ReadOnlyCollection<DynamicEntity> dynamicEntities,
                     ExtensionStyleContainer? extensionStyles = null, int order = -1, 
                     Guid? persistentId = null, string? partTemplateId = null,
                     bool excludeFromPerimeter = false)
        : base(layer, secondaryLayers, seam, dynamicEntities, extensionStyles, order, 
               persistentId, partTemplateId, excludeFromPerimeter)
    {
        // Notches are recomputed after each geometry assignment made here, in the copy constructor
        // and in Transform; the property setters do not do this.
        _geometry = arc;
        UpdateNotchesFromGeometryChange();
    }

    /// <summary>
    /// The circle becomes a full arc through new Arc(circle); unlike the first constructor,
    /// extensionStyles must be passed here.
    /// </summary>
    public ArcEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers,
                     Geometry.Circle2d circle, Seam seam, ReadOnlyCollection<DynamicEntity> dynamicEntities,
                     ExtensionStyleContainer? extensionStyles, int order = -1, Guid? persistentId = null,
                     string? partTemplateId = null, bool excludeFromPerimeter = false)
        : this(layer, secondaryLayers, new Arc(circle), seam, dynamicEntities,
               extensionStyles, order, persistentId, partTemplateId, excludeFromPerimeter) { }

    /// <summary>
    /// An arc without dynamic entities, and without a seam unless one is given.
    /// </summary>
    public ArcEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Arc arc, Seam seam = null,
                     bool excludeFromPerimeter = false)
        : this(layer, secondaryLayers, arc, seam, EmptyDynamicEntityCollection,
               excludeFromPerimeter: excludeFromPerimeter) { }

    /// <summary>
    /// The copy takes the source's Arc reference through Geometry, whereas MakeClonedEntity clones
    /// the geometry and the seam.
    /// </summary>
    public ArcEntity(ArcEntity source)
        : base(source)
    {
        _geometry = source.Geometry;
        UpdateNotchesFromGeometryChange();
    }

    public Arc Geometry => _geometry;

    /// <summary>
    /// Returns a new entity; this one is left unchanged.
    /// </summary>
    public ArcEntity WithGeometry(Arc geometry) => With(geometry: geometry);

    /// <summary>
    /// The threshold is just below 2π, so a sweep of 2π minus a rounding error still counts as a
    /// full circle, drawn either way round.
    /// </summary>
    public override bool IsClosed => Math.Abs(_geometry.SweepAngle) >= 6.283184307179586;

    /// <summary>
    /// Exposes the arc as a general curve, which GetBounds uses.
    /// </summary>
    public override Curve2d Curve => Geometry;

    public Spline2d GetSpline(PositiveDouble tolerance) => _geometry.GetSpline(tolerance);

    public override Entity Clone() => MakeClonedEntity(PersistentId);

    /// <summary>
    /// The clone gets a cloned arc and seam and the given id; the dynamic entities and other values
    /// come from this entity through With.
    /// </summary>
    protected override Entity MakeClonedEntity(Guid persistentId)
        => With(geometry: Geometry.Clone() as Arc, persistentId: persistentId, seam: Seam?.Clone());

    public override RectangularBounds GetBounds() => Curve.GetBounds();

    #region Geometry

    /// <summary>
    /// Without an arc, setting the centre gives a radius of 1, a start angle of 0 and a sweep of 1
    /// radian.
    /// </summary>
    [DataMember]
    public Point Center
    {
        get => _geometry.Center;
        set
        {
            if (_geometry is null)
            {
                _geometry = new Arc(value, 1d, 0d, 1d, false);
            }
            else
            {
                _geometry = new Arc(value, _geometry.Radius, _geometry.StartAngle, _geometry.SweepAngle, false);
            }
            RaisePropertyChanged(() => Geometry);
            RaisePropertyChanged(() => Center);
        }
    }

    [DataMember]
    public double Radius
    {
        get => _geometry.Radius;
        set
        {
            // The radius is stored as an absolute value, so setting -2 gives a radius of 2.
            var effectiveRadius = Abs(value);
            if (_geometry is null)
            {
                _geometry = new Arc(default(Point), effectiveRadius, 0d, 1d, false);
            }
            else
            {
                _geometry = new Arc(_geometry.Center, effectiveRadius,
                    _geometry.StartAngle, _geometry.SweepAngle, false);
            }
            RaisePropertyChanged(() => Geometry);
            RaisePropertyChanged(() => Radius);
        }
    }

    [DataMember]
    public double StartAngle
    {
        get => _geometry.StartAngle;
        set
        {
            if (_geometry is null)
            {
                // The default arc here has a zero sweep, unlike the Center and Radius setters,
                // which use a sweep of 1.
                _geometry = new Arc(default(Point), 1d, value, 0, false);
            }
            else
            {
                _geometry = new Arc(_geometry.Center, _geometry.Radius, value, _geometry.SweepAngle, false);
            }
            RaisePropertyChanged(() => Geometry);
            RaisePropertyChanged(() => StartAngle);
        }
    }

    /// <summary>
    /// Sweep angle in radians
    /// </summary>
    [DataMember]
    public double SweepAngle
    {
        get => _geometry.SweepAngle;
        set
        {
            if (_geometry is null)
            {
                _geometry = new Arc(default(Point), 1d, 0, value, false);
            }
            else
            {
                _geometry = new Arc(_geometry.Center, _geometry.Radius, _geometry.StartAngle, value, false);
            }
            RaisePropertyChanged(() => Geometry);
            RaisePropertyChanged(() => SweepAngle);
        }
    }

    /// <summary>
    /// Sets the end angle, while leaving the start angle
    /// the same.  Negative sweeps are preserved.
    /// </summary>
    public double EndAngle
    {
        get => _geometry.EndAngle;
        set
        {
            if (_geometry is null)
            {
                // Without an arc, the value becomes the sweep from a start angle of 0, so the end
                // angle equals the value.
                _geometry = new Arc(default(Point), 1d, 0, value, false);
            }
            else
            {
                var desiredSweep = value - _geometry.StartAngle;
                var effectiveSweep = _geometry.SweepAngle;
                // If the requested sweep matches the current one within 1e-06, the current sweep
                // is kept. Otherwise a change of sign is turned back by a full turn. With a start
                // of 0 and a sweep of 1, setting the end to -0.5 gives -0.5 + 2π ≈ 5.783. With a
                // sweep of -1, setting the end to 0.5 gives 0.5 - 2π ≈ -5.783.
                if (Abs(_geometry.SweepAngle - desiredSweep) > 1e-06)
                {
                    effectiveSweep = _geometry.SweepAngle < 0d && desiredSweep >= 0d
                        ? desiredSweep - 2 * PI
                        : _geometry.SweepAngle >= 0d && desiredSweep < 0
                            ? desiredSweep + 2 * PI
                            : desiredSweep;
                }
                _geometry = new Arc(_geometry.Center, _geometry.Radius, _geometry.StartAngle, effectiveSweep, false);
            }
            RaisePropertyChanged(() => Geometry);
            RaisePropertyChanged(() => EndAngle);
        }
    }

    #endregion

    #region Start/Middle/End

    public override Point Start => _geometry.Start;
    public ArcEntity WithStart(Point start) => With(geometry: Geometry.WithStart(start));

    public Point Middle => _geometry.Middle;
    /// <summary>
    /// Returns a new entity whose arc passes near the desired middle point; how near is decided by
    /// Arc2d.WithClosestMiddle.
    /// </summary>
    public ArcEntity WithClosestMiddle(Point desiredMiddle) => With(geometry: Geometry.WithClosestMiddle(desiredMiddle));

    public override Point End => _geometry.End;
    public ArcEntity WithEnd(Point end) => With(geometry: Geometry.WithEnd(end));

    #endregion

    #region CircularDirection

    public CircularDirection Direction
    {
        get => _geometry.Direction;
        set
        {
            // The entity is reversed only when the direction actually changes. Reverse changes
            // this entity in place and raises no change notification itself.
            if (value != _geometry.Direction)
            {
                Reverse();
            }
        }
    }

    #endregion

    /// <see cref="CurveEntity.GetArcLength()"/>
    public override double GetArcLength() => Geometry.GetArcLength();

    /// <summary>
    /// The range ends are used as fractions of the full length. For an arc 10 long, a range from
    /// 0.25 to 0.75 gives 10 × 0.5 = 5.
    /// </summary>
    public override double GetArcLength(Interval<double> range) => Geometry.GetArcLength() * Abs(range.B - range.A);

    public override bool EqualWithTolerance(ContinuousEntity other,
                                            double tolerance = 0.011)
    {
        // Only another ArcEntity can match; the arcs are then compared within the tolerance, which
        // defaults to 0.011.
        if (other is not ArcEntity otherSegment)
        {
            return false;
        }

        return _geometry.EqualWithTolerance(otherSegment._geometry, tolerance);
    }

    public override bool Transform(ITransform2d tm)
    {
        var tmResult = Geometry.Transform(tm);
        // The transformed curve is stored as the new arc. The return value reports whether the
        // transform was exact.
        _geometry = tmResult.Result as Arc;
        UpdateNotchesFromGeometryChange();
        RaisePropertyChanged();
        return tmResult.IsExact;
    }

    public override Line2d GetPerpendicularLineAtPoint(Point point, double length) => Geometry.GetPerpendicularLineAtPoint(point, length);

    public override void Reverse()
    {
        _geometry = (Arc)_geometry.Reverse();

        // A seam is reversed only when its two end styles differ, since swapping equal styles
        // gives the same seam.
        if (HasSeam && _seam.StartStyle != _seam.EndStyle)
        {
            _seam = _seam.Reverse();
        }

        // The length of the reversed arc is passed, which is the same as the length before
        // reversing.
        ReverseDynamicEntities(_geometry.GetArcLength());
    }

    public override void ReverseForFlip() => Reverse();

    public override ContinuousEntity GetSeamEntity()
    {
        if (!HasSeam)
        {
            // Without a seam, a new entity with the same arc, layers and dynamic entities is
            // returned.
            return new ArcEntity(Layer,
                                 SecondaryLayers,
                                 _geometry,
                                 Seam, DynamicEntities, ExtensionStyles, Order);
        }

        // The seam lies outside the arc for a counterclockwise arc and inside it for a clockwise
        // one. For example, radius 10 with width 0.5 gives 10.5 or 9.5.
        var radius = Radius + (Direction == CircularDirection.Counterclockwise ? Seam.Width : -Seam.Width);

        // The radius is kept at least 0.005. A clockwise arc of radius 0.3 with seam width 0.5
        // would give -0.2, which becomes 0.005.
        radius = Max(radius, 0.005);

        // The seam arc lies on the seam's layer and has no seam or dynamic entities of its own.
        return new ArcEntity(Seam.Layer,
                             SecondaryLayers,
                             new Geometry.Arc2d(Center, radius, StartAngle, SweepAngle, false),
                             null, EmptyDynamicEntityCollection, ExtensionStyles);

    }

    /// <summary>
    /// The extension result is cast back to Arc, so Arc2d's extension methods are expected to
    /// return an arc.
    /// </summary>
    public override ContinuousEntity WithHeelExtension(double extensionLength)
        => With(geometry: (Arc)Geometry.WithHeelExtension(extensionLength));

    public override ContinuousEntity WithToeExtension(double extensionLength)
        => With(geometry: (Arc)Geometry.WithToeExtension(extensionLength));

    public override ContinuousEntity WithExtensions(double heelExtension, double toeExtension)
        => With(geometry: (Arc)Geometry.WithExtensions(heelExtension, toeExtension));

    public override string ToString()
    {
        return $"<Arc Center:{Center} Radius:{Radius} StartAngle:{StartAngle}, SweepAngle: {SweepAngle}>";
    }

    /// <summary>
    /// Both the radius and the arc length must reach the minimum. A tiny sweep on a large radius
    /// fails on length, and a small radius fails even if the arc is long enough.
    /// </summary>
    protected override bool IsValidWithMinimum(double minimumLength) => 
        Radius >= minimumLength && GetArcLength() >= minimumLength;

    /// <summary>
    /// Entity-level With keeps this entity's geometry, seam, dynamic entities, extension styles and
    /// perimeter flag.
    /// </summary>
    public override Entity With(Layer? layer = null,
                                                 ReadOnlyCollection<Layer>? secondaryLayers = null,
                                                 int? order = null,
                                                 Guid? persistentId = null,
                                                 string? partTemplateId = null) =>
        With(layer,
             secondaryLayers,
             Geometry,
             order,
             Seam,
             DynamicEntities,
             ExtensionStyles,
             persistentId,
             partTemplateId, ExcludeFromPerimeter);

    /// <summary>
    /// Values left null fall back to this entity's values in the final With. Because null means
    /// "keep", these overloads cannot clear the seam or the extension styles.
    /// </summary>
    public override ContinuousEntity With(Layer? layer = null,
                                                           Seam? seam = null,
                                                           ReadOnlyCollection<DynamicEntity>? dynamicEntities = null,
                                                           bool? excludeFromPerimeter = null,
                                                           ExtensionStyleContainer? extensionStyles = null,
                                                           Guid? persistentId = null) =>
        With(layer ?? Layer,
             SecondaryLayers,
             Geometry,
             Order,
             seam,
             dynamicEntities,
             extensionStyles,
             persistentId,
             PartTemplateId, excludeFromPerimeter);

    /// <summary>
    /// Every argument left null is taken from this entity, so With() alone returns a new entity
    /// with equal values.
    /// </summary>
    public ArcEntity With(Layer? layer= null, ReadOnlyCollection<Layer>? secondaryLayers = null,
                          Geometry.Arc2d? geometry = null, int? order = null, Seam? seam = null,
                          ReadOnlyCollection<DynamicEntity>? dynamicEntities = null,
                          ExtensionStyleContainer? extensionStyles = null, Guid? persistentId = null,
                          string? partTemplateId = null, bool? excludeFromPerimeter = null) =>
        new ArcEntity(layer ?? Layer, secondaryLayers ?? SecondaryLayers, geometry ?? Geometry, seam ?? Seam,
            dynamicEntities ?? DynamicEntities, extensionStyles ?? ExtensionStyles, order ?? Order,
            persistentId ?? PersistentId, partTemplateId ?? PartTemplateId, excludeFromPerimeter ?? ExcludeFromPerimeter);
}
