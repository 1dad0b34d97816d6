/*
 * Wraps a BezierGroup2d, a chain of curves given by 3n+1 control points, as a layered entity, and
 * derives other entities from it. The geometry's ControlPointsInvalidated event and the
 * PropertyChanged event of a cached seam entity both feed back into this entity and drop the
 * cached seam outline; the geometry event also raises PropertyChanged. The With overloads,
 * extensions, repair and split build new entities through the main constructor, which subscribes
 * to the geometry and recomputes notches. Transform, Reverse, SetControlPoint and the
 * ControlPoints setter change this instance in place. Further helpers turn the group into lines
 * and polylines, split it at curve junctions, and drop or merge curves shorter than 0.0195.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Entities
{
  /// <summary>
  ///   Geometry entity corresponding to a <see cref="BezierGroup2d" />.
  /// </summary>
  [DataContract(Name = "BezierGroup", Namespace = "http://vendor.example/xml/entities")]
  [Obfuscation(Exclude = true)]
  [Serializable]
  public class BezierGroupEntity : CurveGroupEntity
  {
    /// <summary>
    /// The geometry this entity is subscribed to. Every place that replaces it first moves the
    /// ControlPointsInvalidated handler, so that only the current geometry notifies this entity.
    /// </summary>
    private BezierGroup2d _geometry;
    /// <summary>
    /// Cached seam outline built lazily by GetSeamEntity. Null means it must be rebuilt on the next
    /// request.
    /// </summary>
    private ContinuousEntity _seamEntity;

    /// <summary>
    /// Builds the group from raw control points and forwards everything else to the main
    /// constructor.
    /// </summary>
    public BezierGroupEntity(
      Layer layer,
      ReadOnlyCollection<Layer> secondaryLayers,
      IEnumerable<Point2d> points,
      Seam seam,
      ReadOnlyCollection<DynamicEntity> dynamicEntities,
      ExtensionStyleContainer extensionStyles = null,
      int order = -1,
      Guid? persistentId = null,
      String partTemplateId = null,
      Boolean excludeFromPerimeter = false)
      : this(
        layer,
        secondaryLayers,
        new BezierGroup2d(points),
        seam,
        dynamicEntities,
        extensionStyles,
        order,
        persistentId,
        partTemplateId,
        excludeFromPerimeter) {}

    /// <summary>
    ///   A group without dynamic entities, and without a seam unless one is given.
    /// </summary>
    public BezierGroupEntity(
      Layer layer,
      ReadOnlyCollection<Layer> secondaryLayers,
      IEnumerable<Point2d> points,
      Seam seam = null,
      Boolean excludeFromPerimeter = false)
      : this(
        layer,
        secondaryLayers,
        new BezierGroup2d(points),
        seam,
        EmptyDynamicEntityCollection,
        excludeFromPerimeter: excludeFromPerimeter) {}

    /// <summary>
    ///   A group without dynamic entities, and without a seam unless one is given.
    /// </summary>
    public BezierGroupEntity(
      Layer layer,
      ReadOnlyCollection<Layer> secondaryLayers,
      BezierGroup2d bezierGroup,
      Seam seam = null,
      Boolean excludeFromPerimeter = false)
      : this(
        layer,
        secondaryLayers,
        bezierGroup,
        seam,
        EmptyDynamicEntityCollection,
        excludeFromPerimeter: excludeFromPerimeter) {}

    /// <summary>
    /// Wraps a single curve in a one-curve group, then forwards to the main constructor.
    /// </summary>
    public BezierGroupEntity(
      Layer layer,
      ReadOnlyCollection<Layer> secondaryLayers,
      Bezier2d bezier,
      Seam seam,
      ReadOnlyCollection<DynamicEntity> dynamicEntities,
      ExtensionStyleContainer extensionStyles = null,
      int order = -1,
      Guid? persistentId = null,
      String partTemplateId = null,
      Boolean excludeFromPerimeter = false)
      : this(
        layer,
        secondaryLayers,
        new BezierGroup2d(bezier),
        seam,
        dynamicEntities,
        extensionStyles,
        order,
        persistentId,
        partTemplateId,
        excludeFromPerimeter) {}

    /// <summary>
    /// Main constructor; every other public constructor and every With overload ends up here.
    /// </summary>
    public BezierGroupEntity(
      Layer layer,
      ReadOnlyCollection<Layer> secondaryLayers,
      BezierGroup2d bezierGroup,
      Seam seam,
      ReadOnlyCollection<DynamicEntity> dynamicEntities,
      ExtensionStyleContainer extensionStyles = null,
      int order = -1,
      Guid? persistentId = null,
      String partTemplateId = null,
      Boolean excludeFromPerimeter = false)
      : base(
        layer,
        secondaryLayers,
        seam,
        dynamicEntities,
        extensionStyles,
        order,
        persistentId,
        partTemplateId,
        excludeFromPerimeter)
    {
      // The group object is stored as given, not copied, so a caller that keeps the reference
      // shares it with this entity.
      _geometry = bezierGroup;
      _geometry.ControlPointsInvalidated += Geometry_Invalidated;
      // Runs after the geometry is set, because the notches are derived from it.
      UpdateNotchesFromGeometryChange();
    }

    /// <summary>
    /// Like the main constructor, but also accepts an already built seam entity, which
    /// MakeClonedEntity uses to keep the clone's seam cache.
    /// </summary>
    protected BezierGroupEntity(Layer layer,
      ReadOnlyCollection<Layer> secondaryLayers,
      BezierGroup2d bezierGroup,
      Seam seam,
      ReadOnlyCollection<DynamicEntity> dynamicEntities,
      ContinuousEntity seamEntity,
      ExtensionStyleContainer extensionStyles = null,
      int order = -1,
      Guid? persistentId = null,
      String partTemplateId = null,
      Boolean excludeFromPerimeter = false)
      : this(layer, secondaryLayers, bezierGroup, seam, dynamicEntities, extensionStyles, order, persistentId,
        partTemplateId, excludeFromPerimeter)
    {
      // A null seamEntity leaves the cache empty, and GetSeamEntity will rebuild it on demand.
      if(seamEntity != null)
      {
        // Subscribing here lets any change to the seam entity drop it from the cache.
        seamEntity.PropertyChanged += SeamEntityChanged;
        _seamEntity = seamEntity;
      }
      // Runs a second time, now with the seam entity attached; the chained constructor already
      // called it once.
      UpdateNotchesFromGeometryChange();
    }

    void SeamEntityChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
    {
      InvalidateSeam();
    }

    /// <summary>
    /// Detaches the handler before forgetting the cached seam, so the old seam entity no longer
    /// calls back into this one.
    /// </summary>
    void InvalidateSeam()
    {
      if (_seamEntity != null)
      {
        _seamEntity.PropertyChanged -= SeamEntityChanged;
        _seamEntity = null;
      }
    }

    /// <summary>
    /// Copy constructor: the copy shares the same BezierGroup2d instance rather than a clone. Both
    /// entities then receive its ControlPointsInvalidated events. The seam cache is not copied.
    /// </summary>
    public BezierGroupEntity(BezierGroupEntity entity)
    : base(entity)
    {
      _geometry = entity.Geometry;
      _geometry.ControlPointsInvalidated += Geometry_Invalidated;
    }

    /// <summary>
    /// Compares only the geometry within the tolerance. Layers, seam and dynamic entities play no
    /// part. Any other entity type gives false.
    /// </summary>
    public override bool EqualWithTolerance(ContinuousEntity other, Double tolerance = 0.011)
    {
      BezierGroupEntity bl;
      if((bl = other as BezierGroupEntity) == null)
      {
        return false;
      }

      return this._geometry.EqualWithTolerance(bl._geometry, tolerance);
    }


    /// <inheritdoc />
    public override bool IsClosed { get { return Start.IsWithinCircle(End, 0.011); } }

    //--------------------------------------------------------------------------
    #region Properties

    public BezierGroup2d Geometry
    {
      get
      {
        return _geometry;
      }
      // A null value is ignored. Otherwise the handler is moved to the new geometry and the seam
      // cache is dropped. No PropertyChanged is raised here; callers such as Transform raise it
      // themselves.
      private set
      {
        if(value == null)
        {
          return;
        }

        _geometry.ControlPointsInvalidated -= Geometry_Invalidated;
        _geometry = value;
        _geometry.ControlPointsInvalidated += Geometry_Invalidated;
        InvalidateSeam();
      }
    }

    public BezierGroupEntity WithGeometry(BezierGroup2d geometry)
    {
      // Positional call of the full With overload, where the third argument is the geometry; every
      // other null keeps the current value.
      return With(null, null, geometry, null, null, null, null, null, null);
    }

    /// <inheritdoc />
    public override Curve2d Curve { get { return _geometry; } }

    /// <inheritdoc />
    public override CurveGroupEntity WithCurves(CurveGroup2d curve) { return With(null, null, (BezierGroup2d)curve, null, null, null, null, null, null); }

    #endregion // Properties


    /// <summary>
    /// Length used to weight the simple pieces. Line2d and Poly2d give their lengths, and any other
    /// type counts as 0.
    /// </summary>
    private static double GetGeometryLength(object geometry)
    {
      switch(geometry)
      {
        case Line2d line:
          return line.Length;

        case Poly2d poly2d:
          return poly2d.GetArcLength();

        default:
          return 0.0;
      }
    }

    /// <inheritdoc />
    public override IEnumerable<ContinuousEntity> GetSimpleEntities(PositiveDouble maximumDeviation)
    {
      // Materialized so the total length and the loop read the same pieces.
      List<Object> simpleGeometries = Geometry.GetSimpleGeometries(maximumDeviation).ToList();

      Double from = 0.0;
      Double to = 0.0;

      // The total length is used to turn each piece's length into a fraction of the whole.
      Double elementLength = simpleGeometries.Sum(g => GetGeometryLength(g));

      foreach(Object geometry in simpleGeometries)
      {
        switch(geometry)
        {
          case Line2d line:
            // The interval [from, to] is the piece's share of the whole, on a 0..1 scale. Example:
            // a line of length 2 followed by a polyline of length 6 gives 0..0.25, then 0.25..1.0.
            to = from + (line.Length / elementLength);
            // Dynamic entities are remapped into the piece's interval, so each piece carries only
            // its part of them.
            ReadOnlyCollection<DynamicEntity> dynamicEntitiesL = GetUpdatedDynamicEntities(new OpenBInterval<Double>(from, to))
              .ToList().AsReadOnly();

            yield return new LineEntity(Layer, SecondaryLayers, line, Seam, dynamicEntitiesL, ExtensionStyles, Order, PersistentId);
            break;

          case Poly2d poly2d:
            to = from + (poly2d.GetArcLength() / elementLength);
            ReadOnlyCollection<DynamicEntity> dynamicEntitiesP = GetUpdatedDynamicEntities(new OpenBInterval<Double>(from, to))
              .ToList().AsReadOnly();

            yield return new PolyEntity(Layer, SecondaryLayers, poly2d, Seam, dynamicEntitiesP, ExtensionStyles, Order, PersistentId);
            break;
        }

        // For a type other than Line2d or Poly2d, nothing is yielded and to is unchanged, so the
        // next piece starts where the last matched one ended.
        from = to;
      }
    }

    /// <inheritdoc />
    public override Line2d GetPerpendicularLineAtPoint(Point2d point, Double length)
    {
      // Delegates to the geometry.
      return Geometry.GetPerpendicularLineAtPoint(point, length);
    }

    /// <inheritdoc />
    public override RectangularBounds GetBounds() { return Geometry.GetBounds(); }

    /// <summary>
    /// Serialized member; deserialization rebuilds the geometry through the private setter.
    /// </summary>
    [DataMember]
    public IEnumerable<Point2d> ControlPoints
    {
      // Returns a read-only copy, so callers cannot change the geometry's own list through it.
      get
      {
        // defensive programming: always return a copy of the control points
        return _geometry.ControlPoints.ToList().AsReadOnly();
      }
      private set
      {
        // The count must be 3n+1. For example 4, 7 and 10 are accepted, and 5 throws.
        Int32 count = value.Count();

        if (!IsValidPointCount(count))
        {
          throw new ArgumentException($"Invalid number of control points: {count}");
        }

        var currentValue = _geometry;
        // The geometry can be null here when the object was created without running a constructor,
        // as DataContract deserialization does.
        if (currentValue != null)
        {
          _geometry.ControlPointsInvalidated -= Geometry_Invalidated;
        }
        _geometry = new BezierGroup2d(value);
        _geometry.ControlPointsInvalidated += Geometry_Invalidated;
        InvalidateSeam();
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// The indices refer to control points, and only junction points (multiples of 3) are split
    /// points. Any other index returns this entity unsplit.
    /// </summary>
    public EntitySplitResult Split(int[] curvePointIndices)
    {
      if (curvePointIndices.Any(i => i % 3 != 0))
      {
        return new EntitySplitResult(EntitySplitResult.SplitType.None, new List<ContinuousEntity>() { this });
      }

      var curves = Geometry.Curves.Cast<Bezier2d>().ToList();

      // Index 0 and the last point (curves.Count * 3) are dropped, as splitting there would make
      // an empty piece.
      var curvePointIndicesToSplitAt = curvePointIndices
        .Where(curvePointIndex => curvePointIndex > 0 && curvePointIndex < curves.Count * 3)
        .ToList();

      if (!curvePointIndicesToSplitAt.Any())
      {
        return new EntitySplitResult(EntitySplitResult.SplitType.None, new List<ContinuousEntity>() { this });
      }

      // The end is appended so the last slice reaches the final curve.
      curvePointIndicesToSplitAt.Add(curves.Count * 3);
      // Junction 3k is the start of curve k. Example: three curves (points 0..9) with split index
      // 6 give curve indices 2 and 3, so the slices are curves [0,1] and [2].
      var curveIndicesToSplitAt = curvePointIndicesToSplitAt.Select(curvePointIndex => curvePointIndex / 3).ToList();

      var splitElements = new List<ContinuousGeometry>();

      int lastIdx = 0;
      foreach (var splitIdx in curveIndicesToSplitAt)
      {
        var beziers = new List<Bezier2d>();
        for (int i = lastIdx; i < splitIdx; i++)
        {
          beziers.Add(curves[i]);
        }

        // A slice of one curve becomes a plain Bezier2d. Longer slices stay grouped.
        if (beziers.Count == 1)
        {
          splitElements.Add(beziers[0]);
        }
        else
        {
          splitElements.Add(new BezierGroup2d(beziers));
        }

        lastIdx = splitIdx;
      }

      return GetSplitEntities(splitElements.AsReadOnly(), EntitySplitResult.SplitType.Normal);
    }

    /// <inheritdoc />
    public override Entity Clone()
    {
      // The clone keeps the same persistent id.
      return MakeClonedEntity(PersistentId);
    }

    /// <inheritdoc />
    protected override Entity MakeClonedEntity(Guid persistentId)
    {
      // Geometry, seam and cached seam entity are cloned. The dynamic entity collection is passed
      // on as is.
      return new BezierGroupEntity(
        Layer,
        SecondaryLayers,
        (BezierGroup2d)Geometry.Clone(),
        Seam?.Clone(),
        DynamicEntities,
        _seamEntity != null ? (ContinuousEntity)_seamEntity.Clone() : _seamEntity,
        ExtensionStyles,
        Order,
        persistentId,
        PartTemplateId,
        ExcludeFromPerimeter);
    }

    /// <inheritdoc />
    public override Boolean Transform(ITransform2d tm)
    {
      var result = Geometry.Transform(tm);
      // Uses the Geometry setter, which moves the handler and drops the seam cache, before notches
      // are recomputed.
      Geometry = (BezierGroup2d)result.Result;
      UpdateNotchesFromGeometryChange();
      RaisePropertyChanged();
      // Reports whether the geometry could be transformed exactly.
      return result.IsExact;
    }

    public void SetControlPoint(int index, Point2d value)
    {
      SetControlPoint(index, value, false);
    }

    public void SetControlPoint(int index, Point2d value, Boolean withConstraint)
    {
      // Edits the shared geometry in place. Any ControlPointsInvalidated it raises reaches
      // Geometry_Invalidated on every entity subscribed to it.
      _geometry.SetControlPoint(index, value, withConstraint);
    }

    public static Boolean IsValidPointCount(Int32 count)
    {
      // Accepts counts of the form 3n+1. A count of 1 passes, and 0 fails because (0 - 1) % 3 is
      // -1 in C#.
      return ((count - 1) % 3) == 0;
    }

    void Geometry_Invalidated(GeometryInvalidateEventArgs args)
    {
      // Drops the seam cache and notifies listeners.
      _seamEntity = null;
      RaisePropertyChanged();
    }

    #region ReverseReverse

    /// <inheritdoc />
    public override void Reverse()
    {
      // The geometry is swapped first; the dynamic entities are then mirrored along the reversed
      // curve's arc length.
      Geometry = (BezierGroup2d)(_geometry.Reverse());
      ReverseDynamicEntities(_geometry.GetArcLength());
    }

    /// <inheritdoc />
    public override void ReverseForFlip()
    {
      // Flipping is handled the same way as reversing.
      Reverse();
    }

    #endregion ReverseReverse

    #region Seams
    /// <inheritdoc />
    public override ContinuousEntity GetSeamEntity()
    {
      // With a seam, the outline is built once and reused until a geometry or seam-entity change
      // clears it.
      if (HasSeam)
      {
        if (_seamEntity == null)
        {
          // closedSeam is true when the end points are more than 0.011 apart.
          Boolean closedSeam = !(Start.IsWithinCircle(End, 0.011));
          _seamEntity = new BezierGroupEntity(
            Seam.Layer,
            SecondaryLayers,
            ((BezierGroup2d)Curve).Expand(Seam.Width, closedSeam),
            null,
            DynamicEntityCollection.EmptyCollection,
            ExtensionStyles);
          // A change to the cached outline drops it, so the next call rebuilds it.
          _seamEntity.PropertyChanged += SeamEntityChanged;
        }
        return _seamEntity;
      }
      else
      {
        // Without a seam, a fresh entity sharing this geometry object is returned on every call;
        // it carries no persistent id.
        return new BezierGroupEntity(Layer, SecondaryLayers, _geometry, _seam, DynamicEntities, ExtensionStyles, Order);
      }
    }

    #endregion Seams

    #region Extensions

    /// <inheritdoc />
    public override ContinuousEntity WithHeelExtension(Double extensionLength)
    {
      // Extensions return a new entity and leave this one unchanged.
      return With(geometry: (BezierGroup2d)Geometry.WithHeelExtension(extensionLength));
    }

    /// <inheritdoc />
    public override ContinuousEntity WithToeExtension(Double extensionLength)
    {
      return With(geometry: (BezierGroup2d)Geometry.WithToeExtension(extensionLength));
    }

    /// <inheritdoc />
    public override ContinuousEntity WithExtensions(Double heelExtension, Double toeExtension)
    {
      return With(geometry: (BezierGroup2d)Geometry.WithExtensions(heelExtension, toeExtension));
    }

    #endregion // Extensions

    protected override Boolean IsValidWithMinimum(Double minimumLength)
    {
      // Fewer than 4 control points means there is not even one whole curve.
      if (_geometry.ControlPoints.Count() < 4) { return false; }
      // An entity whose end points lie more than minimumLength apart is valid whatever its length.
      // Only a nearly closed entity must reach minimumLength of arc length, so a loop of length
      // 0.5 fails a minimum of 1.
      if(Start.IsWithinCircle(End, minimumLength) == false)
      {
        return true;
      }

      return GetArcLength() >= minimumLength;
    }

    /// <summary>
    /// Removes curves shorter than 0.0195 one at a time, rebuilding the group after each removal.
    /// Returns true only when the curve count changed, with null for nothing left, a BezierEntity
    /// for one curve, or a new group.
    /// </summary>
    public override bool TryRepairEntity(out ContinuousEntity repairedEntity)
    {
      var newBezierGroup = _geometry;
      var nestedCurves = _geometry.Curves.Cast<Bezier2d>().ToList();
      for (int i = 0; i < nestedCurves.Count; ++i)
      {
        var curve = nestedCurves[i];
        if (curve.GetArcLength() < 0.0195)
        {
          if (nestedCurves.Count == 1)
          {
            nestedCurves = new List<Bezier2d>();
            break;
          }

          // A short curve loses its end point, unless it is the last curve, which loses its start
          // point.
          var pointToDelete = i < nestedCurves.Count - 1 ? curve.End : curve.Start;
          var controlPoints = newBezierGroup.FilterCurvePoints(new Point2d[] { pointToDelete });
          // Fewer than 4 remaining points cannot form a curve, so the whole entity is treated as
          // gone.
          if (controlPoints.Count < 4)
          {
            nestedCurves = new List<Bezier2d>();
            break;
          }
          newBezierGroup = new BezierGroup2d(controlPoints);
          nestedCurves = newBezierGroup.Curves.Cast<Bezier2d>().ToList();
          // Re-examines the same position, since the list was rebuilt and that index now holds the
          // next curve.
          i--;
        }
      }

      if (nestedCurves.Count != _geometry.CurveCount)
      {
        if (nestedCurves.Count == 0)
        {
          repairedEntity = null;
        }
        else if (nestedCurves.Count == 1)
        {
          repairedEntity = new BezierEntity(Layer, SecondaryLayers, nestedCurves[0], Seam, DynamicEntities, ExtensionStyles, Order, PersistentId, PartTemplateId, ExcludeFromPerimeter);
        }
        else
        {
          repairedEntity = With(geometry: newBezierGroup);
        }
        return true;
      }

      repairedEntity = this;
      return false;
    }

    /// <summary>
    /// Builds a straight line with the entity's layers, seam, dynamic entities, styles, order and
    /// perimeter flag. Persistent id and part template are not carried over.
    /// </summary>
    private static LineEntity ToLine(ContinuousEntity entity, Point2d a, Point2d b)
    {
      return new LineEntity(entity.Layer, entity.SecondaryLayers, new Line2d(a, b), entity.Seam, entity.DynamicEntities, entity.ExtensionStyles, order: entity.Order, excludeFromPerimeter: entity.ExcludeFromPerimeter);
    }

    /// <summary>
    /// Cleans up split results lazily. Non-group entities pass through, except BezierEntity pieces
    /// shorter than 0.0195, which are dropped. Groups have short curves merged into a neighbour and
    /// are replaced by a line when nearly straight.
    /// </summary>
    public IEnumerable<Entity> OptimizeSplitResultsForTolerance(IEnumerable<Entity> splitResults)
    {
      foreach (var entity in splitResults.ToList())
      {
        // Both patterns bind the same object, so previousEntity and newEntity refer to one entity.
        if (!(entity is ContinuousEntity previousEntity) || !(entity is BezierGroupEntity newEntity))
        {
          if (entity is BezierEntity bezierEntity && bezierEntity.GetArcLength() < 0.0195)
          {
            continue;
          }
          yield return entity;
          continue;
        }

        var controlPoints = newEntity.ControlPoints.ToList();
        var position = 0;

        // A single-curve group is only checked for length.
        if (controlPoints.Count == 4)
        {
          if (newEntity.GetArcLength() < 0.0195)
          {
            continue;
          }
          yield return newEntity;
          continue;
        }

        bool recombined;
        do
        {
          recombined = false;
          // Steps through junction points, comparing each with the next junction, i.e. the chord
          // of one curve.
          for (int i = position; i < controlPoints.Count - 1; i += 3)
          {
            var previousCp = controlPoints[i];
            if (controlPoints[i+3].DistanceTo(previousCp) < 0.0195)
            {
              // For the first curve, points 2, 3 and 4 are removed. Example: p0..p6 becomes p0,
              // p1, p5, p6, which is one curve from p0 to p6.
              if (i == 0)
              {
                controlPoints.RemoveAt(2);
                controlPoints.RemoveAt(2);
                controlPoints.RemoveAt(2);
              }
              else
              { 
                // Otherwise the handle before junction i, the junction itself and the handle after
                // it are removed. This joins the short curve into the previous one, and the next
                // junction moves to index i.
                controlPoints.RemoveAt(i - 1);
                controlPoints.RemoveAt(i - 1);
                controlPoints.RemoveAt(i - 1);
              }

              // Scanning resumes at the surviving junction. The loop stops once only one curve
              // remains or the end is reached.
              position = i;
              recombined = controlPoints.Count > 4 && position < controlPoints.Count - 1;
              break;
            }
          }
        } while (recombined);

        // Nothing merged: the original entity is kept, or swapped for a line when it is straight
        // within 0.01.
        if (controlPoints.Count == newEntity.ControlPoints.Count())
        {
          yield return newEntity.IsLine(0.01) ? ToLine(newEntity, newEntity.Start, newEntity.End) : previousEntity;
          continue;
        }

        var bezierGroup = new BezierGroup2d(controlPoints);
        var recombinedEntity = newEntity.With(null, null, bezierGroup, null, null, null, null, null, null);
        if (!recombinedEntity.IsLine(0.01))
        {
          yield return recombinedEntity;
        }
        else
        {
          // The line runs between the original end points, which the merge keeps.
          yield return ToLine(newEntity, newEntity.Start, newEntity.End);
        }
      }
    }

    /// <inheritdoc />
    public override Entity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, int? order = null,
      Guid? persistentId = null, String partTemplateId = null)
    {
      // Keeps the current geometry, seam, dynamic entities, styles and perimeter flag; null
      // arguments keep the current values.
      return With(layer, secondaryLayers, Geometry, order, Seam, DynamicEntities, ExtensionStyles, persistentId, partTemplateId, ExcludeFromPerimeter);
    }
    /// <inheritdoc />
    public override ContinuousEntity With(Layer layer = null,
      Seam seam = null,
      ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
      Boolean? excludeFromPerimeter = null,
      ExtensionStyleContainer extensionStyles = null,
      Guid? persistentId = null)
    {
      // Null arguments fall back to the current values in the full overload.
      return With(layer ?? Layer, SecondaryLayers, Geometry, Order, seam, dynamicEntities, extensionStyles, persistentId, PartTemplateId, excludeFromPerimeter);
    }

    /// <summary>
    /// This method can be used to make copy of the entity with the given updates.
    /// </summary>
    public BezierGroupEntity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, BezierGroup2d geometry = null, int? order = null,
      Seam seam = null, ReadOnlyCollection<DynamicEntity> dynamicEntities = null, ExtensionStyleContainer extensionStyles = null, Guid? persistentId = null, String partTemplateId = null, Boolean? excludeFromPerimeter = null)
    {
      // Each null argument keeps the current value. The geometry object is shared rather than
      // cloned, so both entities then listen to it.
      return new BezierGroupEntity(layer ?? this.Layer, secondaryLayers ?? SecondaryLayers, geometry ?? Geometry,
        seam ?? Seam, dynamicEntities ?? DynamicEntities, extensionStyles ?? ExtensionStyles, order ?? Order, persistentId ?? PersistentId, partTemplateId ?? PartTemplateId, excludeFromPerimeter ?? ExcludeFromPerimeter);
    }
  } // end BezierGroupEntity
} // end namespace
