/*
 * Builds and updates the list of target sets the optimization works on. Populate splits a
 * pattern's entities into rejected ones and one target set per spline, arc or polyline.
 * PushChangesToTargetEntity rebuilds the list so that replacement results become the new targets.
 * ReverseSets flips the point order of every polyline target. All three change the given
 * TargetSetCollection in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.PatternOptimizationEngine
{
  public static class ExtensionMethods
  {
    /// <summary>
    /// Modifies the current TargetSetCollection so that TargetSets are 
    /// created from the given pattern collection of entities.
    /// 
    /// Rejects entities that do not pass the given isValidEntity function.
    /// </summary>
    public static void Populate(this TargetSetCollection targetSets, Pattern pattern,
      Func<ContinuousEntity, bool> isValidEntity, EntityCollection rejectedEntities)
    {
      var validEntities = new List<ContinuousEntity>();
      foreach (Entity entity in pattern.Entities)
      {
        // The predicate is only called for ContinuousEntity instances. Every other entity, and
        // every entity the predicate returns false for, goes to rejectedEntities.
        if (entity is ContinuousEntity longEntity && isValidEntity(longEntity))
        {
          validEntities.Add(longEntity);
        }
        else
        {
          rejectedEntities.Add(entity);
        }
      }

      foreach (ContinuousEntity entity in validEntities)
      {
        switch (entity)
        {
          case SplineEntity spline:
            targetSets.Add(new TargetSetSpline(spline));
            break;
          case ArcEntity arc:
            targetSets.Add(new TargetSetArc(arc));
            break;
          case PolyEntity poly:
            // Some notebooks have polylines with just 2 points. The algorithm does not process 2-point polylines well.
            // This min patch changes this to be a 3-point polyline with a duplicate middle point.
            if (poly.Geometry.Count == 2)
            {
              // Example: ends A and B become the list A, A.Center(B), B, so later steps see three
              // points. The polyline is then rebuilt through With from a new Poly2d.
              var points = new List<Point2d>(poly.Points);
              var redundantMidPoint = points[0].Center(points[1]);
              points.Insert(1, redundantMidPoint);

              poly = poly.With(null, null, new Poly2d(points));
            }

            targetSets.Add(new TargetSetPoly(poly));
            break;
        }
      }
    }

    public static void PushChangesToTargetEntity(this TargetSetCollection targetSets)
    {
      var tempSets = new TargetSetCollection();
      // Each pass handles the first remaining set and removes it, and i-- cancels the loop's
      // increment. So i stays 0, and the loop ends when targetSets is empty; with three sets it
      // runs three times, always at index 0.
      for (int i = 0; i < targetSets.Count; i++)
      {
        // A spline with a replacement becomes a fresh spline set built from that replacement; a
        // spline without one is kept unchanged.
        if (targetSets[i].IsSpline)
        {
          if (targetSets[i].ReplacementEntity != null)
          {
            tempSets.Add(new TargetSetSpline(targetSets[i].ReplacementEntity as SplineEntity));
          }
          else
          {
            tempSets.Add(targetSets[i]);
          }
        }
        else if (targetSets[i].IsArc)
        {
          // For arcs, a replacement is taken over only when its exact type is SplineEntity or
          // PolyEntity, since GetType is compared with typeof. Any other replacement, or none,
          // keeps the arc set.
          if (targetSets[i].ReplacementEntity != null &&
              typeof(SplineEntity) == targetSets[i].ReplacementEntity.GetType())
          {
            tempSets.Add(new TargetSetSpline(targetSets[i].ReplacementEntity as SplineEntity));
          }
          else if (targetSets[i].ReplacementEntity != null &&
                   typeof(PolyEntity) == targetSets[i].ReplacementEntity.GetType())
          {
            tempSets.Add(new TargetSetPoly(targetSets[i].ReplacementEntity as PolyEntity));
          }
          else
          {
            tempSets.Add(targetSets[i]);
          }
        }
        else if (targetSets[i].isPoly)
        {
          // A polyline split into ReturnPolyEntities becomes one new set per piece, in list order.
          // The first piece is used directly, and later pieces pass through the PolyEntity
          // constructor first.
          if (targetSets[i] is TargetSetPoly targetSetPoly && targetSetPoly.ReturnPolyEntities.Any())
          {
            for (int j = 0; j < targetSetPoly.ReturnPolyEntities.Count; j++)
            {
              var newPoly = new PolyEntity(targetSetPoly.ReturnPolyEntities[j]);
              if (j == 0)
              {
                tempSets.Add(new TargetSetPoly(targetSetPoly.ReturnPolyEntities[j]));
              }
              else
              {
                tempSets.Add(new TargetSetPoly(newPoly));
              }
            }
          }
          else if (targetSets[i] is TargetSetPoly poly)
          {
            // Without returned pieces, the set is rebuilt from its target and replacement, so the
            // new set starts with empty return lists.
            tempSets.Add(new TargetSetPoly(poly.TargetEntity as PolyEntity, poly.ReplacementEntity));
          }
        }

        targetSets.RemoveAt(i);
        i--;
      }

      // Sets of type Other match no branch above and never reach tempSets, so they are gone after
      // this.
      targetSets.Clear();
      targetSets.AddRange(tempSets);
    }

    public static void ReverseSets(this TargetSetCollection targetSetCollection)
    {
      // The cast turns non-polyline sets into null, and the null-conditional check skips them.
      foreach (var targetSetPoly in targetSetCollection.Select(t => t as TargetSetPoly))
      {
        if (targetSetPoly?.TargetEntity is PolyEntity targetEntity)
        {
          // The reversed points go into a new entity that keeps the old entity's layer, secondary
          // layers, seam and dynamic entities.
          var reversedPoints = new List<Point2d>(targetEntity.Points.Reverse());
          PolyEntity newEntity = new PolyEntity(targetEntity.Layer, targetEntity.SecondaryLayers, 
            reversedPoints, targetEntity.Seam, targetEntity.DynamicEntities);
          targetSetPoly.TargetEntity = newEntity;
          // The returned pieces were built from the old point order, so they are cleared when the
          // target is replaced.
          targetSetPoly.ReturnPolyEntities.Clear();
        }
      }
    }
  }
}
