/*
 * Holds the per-entity records the optimization works on: a target entity, an optional replacement
 * entity and a type tag. A polyline variant also carries the pieces a polyline was split into. The
 * collection is a plain list of these records, which the extension methods fill, rebuild and
 * reverse.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.PatternOptimizationEngine
{
  /// <summary>
  /// List of TargetSets derived from a Pattern.
  /// 
  /// Useful for keeping track of information about each entity.
  /// </summary>
  public class TargetSetCollection : List<TargetSet>
  {
    public TargetSetCollection() { }

    /// <summary>
    /// Copies the given sets into a new list; the sets themselves are the same instances.
    /// </summary>
    public TargetSetCollection(IEnumerable<TargetSet> targetSets)
      : base(targetSets) { }
  }

  /// <summary>
  /// The base class that stores information about a given target entity.
  /// </summary>
  public class TargetSet
  {
    /// <summary>
    /// The replacement stays null until something assigns one, and PushChangesToTargetEntity treats
    /// null as "keep the current target".
    /// </summary>
    protected ContinuousEntity _replacementEntity;
    protected EntityType _entityType;
    protected ContinuousEntity _targetEntity;

    public ContinuousEntity ReplacementEntity
    {
      get { return _replacementEntity; }
      set { _replacementEntity = value; }
    }

    public ContinuousEntity TargetEntity
    {
      get { return _targetEntity; }
      set { _targetEntity = value; }
    }
    
    public EntityType EntityType { get { return _entityType; } }

    /// <summary>
    /// All three flags read the type tag set by the subclass constructor. A plain TargetSet keeps
    /// Other, so all three are false for it.
    /// </summary>
    public bool isPoly { get { return _entityType == EntityType.Poly; } }
    public bool IsSpline { get { return _entityType == EntityType.Spline; } }
    public bool IsArc { get { return _entityType == EntityType.Arc; } }

    public TargetSet(ContinuousEntity targetEntity,
      ContinuousEntity replacementEntity = null)
    {
      _targetEntity = targetEntity;
      _replacementEntity = replacementEntity;
      // Subclass constructors overwrite this tag after the base constructor returns.
      _entityType = EntityType.Other;
    }
  }

  public class TargetSetPoly : TargetSet
  {
    private List<PolyEntity> _returnPolyEntities;
    private List<Poly2d> _returnPolys;

    public List<PolyEntity> ReturnPolyEntities
    {
      get { return _returnPolyEntities; }
      set { _returnPolyEntities = value; }
    }

    public List<Poly2d> ReturnPolys
    {
      get { return _returnPolys; }
      set { _returnPolys = value; }
    }

    public TargetSetPoly(PolyEntity targetEntity, ContinuousEntity replacementEntity = null)
      : base(targetEntity, replacementEntity)
    {
      // Both lists start empty rather than null, so the extension methods can call Any() and
      // Clear() on a new set.
      _returnPolyEntities = new List<PolyEntity>();
      _returnPolys = new List<Poly2d>();
      _entityType = EntityType.Poly;
    }
  }

  public class TargetSetSpline : TargetSet
  {
    public TargetSetSpline(SplineEntity targetEntity, ContinuousEntity replacementEntity = null)
      : base(targetEntity, replacementEntity)
    {
      _entityType = EntityType.Spline;
    }
  }

  public class TargetSetArc : TargetSet
  {
    public TargetSetArc(ArcEntity targetEntity, ContinuousEntity replacementEntity = null)
      : base(targetEntity, replacementEntity)
    {
      _entityType = EntityType.Arc;
    }
  }
}
