/*
 * Splits one pattern into several. It repeatedly finds a counter-clockwise perimeter group among
 * the remaining entities, removes it, and claims the entities that lie inside its polygon. It then
 * moves them so their bounds are centred on the origin and wraps them in a new pattern. One
 * working EntityCollection shrinks on each pass, and grouping is recomputed after each removal, so
 * no entity lands in two patterns. CanPatternBeExtractedIntoMultiplePatterns runs the same
 * claiming loop without building patterns.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Imaging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace Quaneren.Core.Patterns;

/// <summary>
/// Success is false only when extraction was cancelled. In that case both NewPatterns and
/// RemainingEntities are empty.
/// </summary>
public class PatternExtractionResult
{
   public PatternExtractionResult( bool             success,
                                   List<Pattern>    newPatterns,
                                   EntityCollection remainingEntities )
   {
      Success           = success;
      NewPatterns       = newPatterns;
      RemainingEntities = remainingEntities;
   }

   public bool Success { get; }

   public List<Pattern> NewPatterns { get; }

   public EntityCollection RemainingEntities { get; }
}

public static class PatternExtraction
{
   /// <summary>
   /// Cancellation is checked once at the top of each pass. When it fires, patterns already built
   /// are discarded rather than returned.
   /// </summary>
   public static PatternExtractionResult ExtractPatterns(
      Pattern          pattern,
      CancellationToken? cancellationToken = null )
   {
      List<Pattern> patterns = [];

      int patternCount = 0;
      
      // A null or whitespace name falls back to Resources.Extracted. This prefix plus a running
      // count names each result, so "Panel" yields "Panel-1", "Panel-2" and so on.
      var orgPatternName = string.IsNullOrWhiteSpace( pattern.Name ) ? Resources.Extracted : pattern.Name;

      // A working collection that loses each claimed perimeter and its contents. Whatever is left
      // when the loop ends is returned as RemainingEntities.
      var entityCollection = new EntityCollection( pattern.Entities );

      var entityPartition = entityCollection.GetGroupedEntities( PerimeterOptions.OnlyContinuous,
                                                                 DirectionConstraint.CounterClockwise,
                                                                 CycleGroups.Perimeter,
                                                                 0.011,
                                                                 null );

      // The loop ends when the grouping finds no perimeter. Entities never enclosed by any
      // perimeter stay behind.
      while ( entityPartition.Perimeter.Any() )
      {
         if ( cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested )
            return new PatternExtractionResult( false, [], [] );

         // The perimeter is put in its own collection because this collection, not the working
         // one, receives the notch swaps and the inner entities.
         var foundPerimeterEntities = new EntityCollection( entityPartition.Perimeter );

         // Removing by id keeps the next grouping from finding the same perimeter again, which is
         // what lets the loop make progress.
         entityCollection.RemoveRangeById( entityPartition.Perimeter );

         IEnumerable<Point2d> points = Poly2d.RemoveDuplicatePoints(
            entityPartition.Perimeter.GetPoly( new PositiveDouble( 0.04 ) ), 0.04 );

         // Perimeter entities are matched to the pattern's own entities by PersistentId to tell
         // which ones the grouping reversed.
         SwapNotchesForReversedEntities( foundPerimeterEntities, pattern.Entities );

         // Only still-unclaimed entities are searched, so anything taken by an earlier perimeter
         // cannot be added again.
         List<Entity> foundQuotaEntities = FindEntitiesWithinPoly( new Poly2d( points, false ), entityCollection );

         foundPerimeterEntities.AddRange( foundQuotaEntities );

         //these entities were found, so we no longer need to track them against them
         entityCollection.RemoveRange( foundQuotaEntities );

         //Build new pattern
         var newPatternBounds = foundPerimeterEntities.GetBounds();

         // Shifting by the negative bounds centre puts the new entities around the origin. For a
         // centre of (10, 5), a point at (12, 5) moves to (2, 5). Location and background position
         // are then offset by the same centre so the pattern keeps its place.
         var translation = new Transform2d();

         translation.Translate( -newPatternBounds.Center );

         IEnumerable<Entity> newPatternEntities = foundPerimeterEntities.GetTransformedEntities( translation );

         patternCount++;

         // A closed perimeter gives a Derived perimeter type, and an open one gives Box.
         var newPattern = new Pattern( newPatternEntities,
                                 pattern.Group,
                                 entityPartition.PerimeterIsClosed ? PerimeterType.Derived : PerimeterType.Box,
                                 PerimeterOptions.OnlyContinuous,
                                 Pattern.DefaultConstraints,
                                 Pattern.DefaultExtendedPatternProperties,
                                 pattern.Location + newPatternBounds.Center,
                                 0,
                                 $"{orgPatternName}-{patternCount}",
                                 false,
                                 pattern.PatternFillColorStyle,
                                 pattern.PatternFillColor,
                                 pattern.QuotaFillColorStyle,
                                 pattern.QuotaFillColor,
                                 pattern.CopyFillColorStyle,
                                 pattern.CopyFillColor,
                                 null,
                                 null,
                                 null,
                                 pattern.BackgroundId,
                                 pattern.BackgroundPhoto,
                                 pattern.EntityBackgroundPhotoLocation + newPatternBounds.Center,
                                 pattern.LocalOrigin ).WithCounterClockwisePerimeter();

         // A derived perimeter that reports itself invalid is swapped for a Box perimeter so that
         // the pattern is still kept.
         if ( newPattern.HasInvalidDerivedPerimeter( out _ ) )
         {
            newPattern = newPattern.With( perimeterType: PerimeterType.Box );
         }

         patterns.Add( newPattern );

         // Set up for the next cycle.
         entityPartition = entityCollection.GetGroupedEntities( PerimeterOptions.OnlyContinuous,
                                                                DirectionConstraint.CounterClockwise,
                                                                CycleGroups.Perimeter,
                                                                0.011,
                                                                null );
      }

      return
         new PatternExtractionResult( true, patterns, entityCollection );
   }

   /// <summary>
   /// Decides membership by entity kind, returning matches in enumeration order. Text counts if its
   /// bounds polygon intersects the polygon or any corner lies inside it, within 0.011. A discrete
   /// entity counts only if its centre is inside with zero tolerance. Other entities count if
   /// either endpoint is inside, or if any polygon vertex lies within 0.04 of an endpoint.
   /// </summary>
   private static List<Entity> FindEntitiesWithinPoly( Poly2d poly, EntityCollection entities )
   {
      List<Entity> foundEntities = [];

      foreach ( var entity in entities )
      {
         if ( entity is TextEntity textEntity )
         {
            var textBounds = textEntity.GetBounds();

            if ( poly.Intersects( textBounds.AsPoly ) is false )
            {
               if ( textBounds.AsPoly.Points.Any( p => poly.InPolygon( p, 0.011,
                                                                       0.011,
                                                                       false ) ) is false )
                  continue;
            }

            foundEntities.Add( entity );

            continue;
         }

         if ( entity is DiscreteEntity discreteEntity )
         {
            if ( poly.InPolygon( discreteEntity.Center, 0, 0, false ) )
               foundEntities.Add( entity );

            continue;
         }

         // The vertex check below catches entities whose endpoints sit on the perimeter itself,
         // which the tight inside test may reject.
         if ( poly.InPolygon( entity.StartPoint(), 0.00001, 0.00001, false ) ||
              poly.InPolygon( entity.EndPoint(), 0.00001, 0.00001, false ) )
            foundEntities.Add( entity );

         else
         {
            foreach ( var point in poly )
            {
               if ( point.IsWithinCircle( entity.StartPoint(), 0.04 ) ||
                    point.IsWithinCircle( entity.EndPoint(), 0.04 ) )
               {
                  foundEntities.Add( entity );

                  break;
               }
            }
         }
      }

      return foundEntities;
   }

   /// <summary>
   /// Rebuilds the dynamic entities of perimeter pieces whose direction differs from the original
   /// entity, so that notches face the correct side again.
   /// </summary>
   private static void SwapNotchesForReversedEntities( EntityCollection perimeter,
                                                       EntityCollection originalEntities )
   {
      Dictionary<Entity, Entity> swaps = [];

      foreach ( var perimeterEntity in perimeter.ContinuousEntities )
      {
         //find the corresponding entity in the original entities
         var originalEntity =
            originalEntities.ContinuousEntities.FirstOrDefault(
               e => e.PersistentId == perimeterEntity.PersistentId );

         if ( originalEntity is null )
            continue;

         // An open piece counts as reversed when its ends match the original's ends swapped,
         // within 0.011. For example, the original runs A to B while the perimeter piece runs B to
         // A.
         var isReversed = ( perimeterEntity.IsClosed is false ) &&
                          originalEntity.Start.IsWithinCircle( perimeterEntity.End,
                                                               0.011 ) &&
                          originalEntity.End.IsWithinCircle( perimeterEntity.Start,
                                                             0.011 );

         // For a closed original, this test replaces the endpoint result. A negative signed area,
         // meaning clockwise, marks it reversed.
         if ( originalEntity.IsClosed )
         {
            //check for clockwise -> window cutout
            isReversed = originalEntity.GetPoly( new PositiveDouble( 0.04 ) ).GetSignedArea() < 0;
         }

         // Anchors are kept unchanged and each notch is moved to the other side. Any other dynamic
         // entity type throws InvalidOperationException.
         if ( isReversed && perimeterEntity.DynamicEntities.Count > 0 )
         {
            List<DynamicEntity> dynamicEntities = [];

            foreach ( var dynamicEntity in perimeterEntity.DynamicEntities )
            {
               if ( dynamicEntity is Anchor anchor )
               {
                  dynamicEntities.Add( anchor );
               } else if ( dynamicEntity is Notch notch )
               {
                  var swappedNotch = notch.OnOtherSide();

                  dynamicEntities.Add( swappedNotch );
               } else
               {
                  throw new InvalidOperationException( "DynamicEntity type is not Notch or Anchor." );
               }
            }

            swaps[perimeterEntity] = perimeterEntity.With( dynamicEntities: new ReadOnlyCollection<DynamicEntity>( dynamicEntities ) );
         }
      }

      // Replacements are applied only after the loop, so the perimeter is not changed while its
      // ContinuousEntities are being enumerated.
      foreach ( var swap in swaps )
         perimeter.ReplaceEntity( swap.Key, swap.Value );
   }

   /// <summary>
   /// Runs the same perimeter-and-contents claiming as ExtractPatterns and returns true as soon as
   /// a second perimeter is found. It returns false for zero or one perimeter.
   /// </summary>
   public static bool CanPatternBeExtractedIntoMultiplePatterns( Pattern pattern )
   {
      var entityCollection = new EntityCollection( pattern.Entities );

      var patternCount = 0;

      while ( entityCollection.Count > 0 )
      {
         var entityPartition = entityCollection.GetGroupedEntities( PerimeterOptions.OnlyContinuous,
                                                                    DirectionConstraint.CounterClockwise,
                                                                    CycleGroups.Perimeter,
                                                                    0.011,
                                                                    null );

         if ( entityPartition.Perimeter.Any() is false )
            break;

         entityCollection.RemoveRangeById( entityPartition.Perimeter );

         //Grab the inside, too!
         List<Entity> foundQuotaEntities =
            FindEntitiesWithinPoly(
               new Poly2d( Poly2d.RemoveDuplicatePoints(
                              entityPartition.Perimeter.GetPoly( new PositiveDouble( 0.04 ) ), 0.04 ),
                           false ),
               entityCollection );

         //these entities were found, so we no longer need to track them against them
         entityCollection.RemoveRange( foundQuotaEntities );

         patternCount++;

         if ( patternCount > 1 )
            return true;
      }

      return false;
   }
}
