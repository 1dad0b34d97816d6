/*
 * Static geometry helpers for slicing patterns. They build slice labels and pattern names, turn
 * intersection points into seamed slice lines and place rotated text labels beside a slice. They
 * also pick cut layers, group entities into connected islands, and normalise a pattern's perimeter
 * layers and winding. The methods keep no state and work only on their arguments, but
 * ConvertPerimeterLayer and PatternWithClockwisePerimeter change the pattern's entity collection
 * in place. Endpoint matching uses a radius of 0.011, and intersection and minimum-span checks use
 * 0.02.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Core.Slicer;
using Quaneren.Presentation.Core.Editors;
using GalaSoft.MvvmLight.Messaging;
using Plugin.Slicer.Settings;
using slicing = Quaneren.Core.Slicer;

namespace Plugin.Slicer.Model
{
	internal class SlicerUtilities
	{
	    /// <summary>
	    /// Joins the parts as "pattern base number" and drops any part that is empty after
	    /// trimming. For example, base "Row", pattern "P1", addPatternName true and number 3 give
	    /// "P1 Row 3", and an empty base gives "P1 3". A null baseLabel or patternName throws when
	    /// Trim is called on it.
	    /// </summary>
	    public static string BuildSliceLabel(string baseLabel, string patternName, bool addPatternName, int sliceNumber)
		{
			var label = sliceNumber.ToString().Trim();

			var core = baseLabel.Trim();

			if (core.Length > 0)
			{
				label = core + " " + label;
			}

			var pattern = patternName.Trim();

			if (addPatternName && pattern.Length > 0)
			{
				label = pattern + " " + label;
			}

			return label;
		}

		/// <summary>
		/// Sorts the points along the slice axis, using Y for vertical slices and X otherwise,
		/// negated when increasing is false. It then pairs them as (0,1), (2,3) and so on, and an
		/// odd last point is ignored. Because the method is an iterator, the sort runs only when
		/// the result is enumerated.
		/// </summary>
		public static IEnumerable<ContinuousEntity> SliceLinesAtIntersections(IEnumerable<Point2d> intersections, Layer sliceLineLayer, double seamWidth, Layer seamLayer, bool increasing, AlignmentDirection sliceDirection)
		{
			var intersectionsSorted = intersections.OrderBy(p => sliceDirection == AlignmentDirection.Vertical ? increasing ? p.Y : -p.Y : increasing ? p.X : -p.X).ToList();
			for (var i = 0; i < intersectionsSorted.Count - 1; i += 2)
			{
			    // Pairs closer together than 0.02 are skipped, so they produce no line.
			    if (intersectionsSorted[i].DistanceTo(intersectionsSorted[i + 1]) >= 0.02)
			    {
			        // Vertical slices run from the first point of a pair to the second, and
			        // horizontal slices run the other way. For example, vertical and increasing
			        // points at Y 1 and Y 5 give a line from Y 1 to Y 5.
			        var start = sliceDirection == AlignmentDirection.Vertical ? intersectionsSorted[i] : intersectionsSorted[i + 1];
			        var end = sliceDirection == AlignmentDirection.Vertical ? intersectionsSorted[i + 1] : intersectionsSorted[i];

			        var sliceLine = new LineEntity(sliceLineLayer, new List<Layer>().AsReadOnly(), start, end, new Seam(seamLayer, seamWidth, SeamStyle.Square), new DynamicEntityCollection().AsReadOnly());

			        yield return sliceLine;
			    }
			}
		}

		/// <summary>
		/// A positive sliceNumber is appended, so "A" with 2 becomes "A-2". Label height is 0.6 ×
		/// seamWidth but at least settings.MinimumLabelHeight. The margin is 0.2 × seamWidth but at
		/// least 0.08.
		/// </summary>
		public static Entity LabelForSlice(ContinuousEntity sliceEntity, SlicerSettings settings, string labelText, double seamWidth, Layer labelLayer, LabelPlacement labelPlacement, bool isLeft, int sliceNumber)
		{
		    if (sliceNumber > 0)
		    {
		        labelText = $"{labelText}-{sliceNumber}";
		    }

			var labelHeight = Math.Max(seamWidth * 0.6, settings.MinimumLabelHeight);
			var labelMargin = Math.Max(seamWidth * 0.2, 0.08);

			var sliceBounds = sliceEntity.GetBounds();

			double xCenter;
			double yCenter;

			// Both local functions assign the captured xCenter and yCenter, then return a copy of
			// the text re-centred on that point.
			Entity LabelForVerticalSlice()
			{
				// xEdge lies one seam width left of the slice's min X (isLeft) or right of it, and
				// the text starts midway, rotated 90° or 270°. For example, min X 10, seam 1 and
				// isLeft give xEdge 9 and xCenter 9.5. If the text's bounds cross xEdge, xCenter
				// is shifted back by the overlap plus the margin.
				var xEdge = sliceBounds.Min.X + seamWidth * (isLeft ? -1 : 1);
				xCenter = (sliceBounds.Min.X + xEdge) / 2;
				var orientation = isLeft ? CallabexMath.ToRadians(90) : CallabexMath.ToRadians(270);

				var entity = new TextEntity(labelLayer, new List<Layer>().AsReadOnly(), new Point2d(xCenter, 0), orientation, labelText, labelHeight);

				var labelBounds = entity.GetBounds();
				if (isLeft)
				{
					if (labelBounds.Min.X < xEdge)
						xCenter += xEdge - labelBounds.Min.X + labelMargin;
				}
				else
				{
					if (labelBounds.Max.X > xEdge)
						xCenter -= labelBounds.Max.X - xEdge + labelMargin;
				}

				// The bounds were measured with the text at Y 0, so they act as offsets. Top or
				// right puts the label's top one margin below the slice top, and bottom or left
				// puts its bottom one margin above the slice bottom. Center aligns the two
				// midpoints.
				switch (labelPlacement)
				{
					case LabelPlacement.TopPlacement:
					case LabelPlacement.RightPlacement:
						yCenter = sliceBounds.Max.Y - labelBounds.Max.Y - labelMargin;
						break;
					case LabelPlacement.CenterPlacement:
						yCenter = (sliceBounds.Max.Y + sliceBounds.Min.Y - (labelBounds.Max.Y + labelBounds.Min.Y)) / 2;
						break;
					case LabelPlacement.BottomPlacement:
					case LabelPlacement.LeftPlacement:
						yCenter = sliceBounds.Min.Y - labelBounds.Min.Y + labelMargin;
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(labelPlacement), labelPlacement, null);
				}

				return entity.WithCenter(new Point2d(xCenter, yCenter));
			}

			Entity LabelForHorizontalSlice()
			{
				// Horizontal counterpart: yEdge lies one seam width below (isLeft) or above the
				// slice's min Y, and the text is rotated 180° or 0°. It is pushed back when its
				// bounds cross yEdge.
				var yEdge = sliceBounds.Min.Y + seamWidth * (isLeft ? -1 : 1);
				yCenter = (sliceBounds.Min.Y + yEdge) / 2;
				var orientation = isLeft ? CallabexMath.ToRadians(180) : 0;

				var entity = new TextEntity(labelLayer, new List<Layer>().AsReadOnly(), new Point2d(0, yCenter), orientation, labelText, labelHeight);

				var labelBounds = entity.GetBounds();
				if (isLeft)
				{
					if (labelBounds.Min.Y < yEdge)
						yCenter += yEdge - labelBounds.Min.Y + labelMargin;
				}
				else
				{
					if (labelBounds.Max.Y > yEdge)
						yCenter -= labelBounds.Max.Y - yEdge + labelMargin;
				}

				// Uses half the label width rather than bound offsets. Right or top ends the label
				// one margin inside max X, left or bottom starts it one margin inside min X, and
				// center puts it on the slice's X midpoint.
				switch (labelPlacement)
				{
					case LabelPlacement.TopPlacement:
					case LabelPlacement.RightPlacement:
						xCenter = sliceBounds.Max.X - labelBounds.Width / 2 - labelMargin;
						break;
					case LabelPlacement.CenterPlacement:
						xCenter = (sliceBounds.Max.X + sliceBounds.Min.X) / 2;
						break;
					case LabelPlacement.BottomPlacement:
					case LabelPlacement.LeftPlacement:
						xCenter = sliceBounds.Min.X + labelBounds.Width / 2 + labelMargin;
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(labelPlacement), labelPlacement, null);
				}

				return entity.WithCenter(new Point2d(xCenter, yCenter));
			}

			// The branch follows settings.SliceDirection, not the shape of sliceEntity, and any
			// non-vertical value uses horizontal placement.
			if (settings.SliceDirection != AlignmentDirection.Vertical)
			{
				return LabelForHorizontalSlice();
			}

			return LabelForVerticalSlice();
		}

		/// <summary>
		/// Returns the layer of the first entity whose start or end lies within 0.011 of endPoint
		/// and whose tool is a Cut process. Otherwise it returns the first Cut layer in
		/// toolReferences. The dictionary indexer throws when an entity's layer has no tool
		/// reference, and First throws when no Cut tool exists.
		/// </summary>
		public static Layer CutLayerAtEndPoint(Point2d endPoint, IEnumerable<ContinuousEntity> entities, ReadOnlyDictionary<Layer,ToolReference> toolReferences)
		{
			foreach (var entity in entities)
			{
				var nearStart = entity.Start.IsWithinCircle(endPoint, 0.011);
				var nearEnd = entity.End.IsWithinCircle(endPoint, 0.011);
				if (nearStart || nearEnd)
				{
                    if (toolReferences[entity.Layer].ProcessType == ProcessType.Cut)
					{
						return entity.Layer;
					}
				}
			}

			return toolReferences.First(t => t.Value.ProcessType == ProcessType.Cut).Key;
		}

		/// <summary>
		/// For example, "Base" with slice 3 gives "Base 3" when islandNumber is 0 or less, and
		/// "Base 3-2" for island 2.
		/// </summary>
		public static string NameForPattern(string basePatternName, int sliceNumber, int islandNumber)
		{
			return islandNumber <= 0 ? $"{basePatternName} {sliceNumber}" : $"{basePatternName} {sliceNumber}-{islandNumber}";
		}

		/// <summary>
		/// Two entities connect when they have at least one intersection point within 0.02. The
		/// Start and End variants below test only that one endpoint against either end of each
		/// entity, within 0.011.
		/// </summary>
		public static bool EntityConnectsToEntities(ContinuousEntity theEntity, List<ContinuousEntity> entities)
		{
			return entities.Any(e => theEntity.GetIntersectionPoints(e, 0.02).Any());
		}

		public static bool EntityStartConnectsToEntities(ContinuousEntity theEntity, List<ContinuousEntity> entities)
		{
			return entities.Any(entity => theEntity.Start.IsWithinCircle(entity.Start, 0.011) || theEntity.Start.IsWithinCircle(entity.End, 0.011));
		}

		public static bool EntityEndConnectsToEntities(ContinuousEntity theEntity, List<ContinuousEntity> entities)
		{
			return entities.Any(entity => theEntity.End.IsWithinCircle(entity.Start, 0.011) || theEntity.End.IsWithinCircle(entity.End, 0.011));
		}

		/// <summary>
		/// Groups slices and broken entities into islands. Union drops duplicates. Each island
		/// starts from the first remaining entity and grows while anything intersects it.
		/// </summary>
		public static List<List<ContinuousEntity>> FindIslands(List<ContinuousEntity> leftSlices, List<ContinuousEntity> rightSlices, List<ContinuousEntity> brokenEntities)
		{
			var allSlices = leftSlices.Union(rightSlices).ToList();
			var remainingEntities = allSlices.Union(brokenEntities).ToList();
			var islands = new List<List<ContinuousEntity>>();

			while (remainingEntities.Any())
			{
				var currentIsland = new List<ContinuousEntity> {remainingEntities.First()};
				remainingEntities.Remove(currentIsland.First());

				for (var i = 0; i < remainingEntities.Count; i++)
				{
					if (EntityConnectsToEntities(remainingEntities[i], currentIsland))
					{
						currentIsland.Add(remainingEntities[i]);
						remainingEntities.RemoveAt(i);
						// Setting i to -1 restarts the scan after each addition, so an entity that
						// only touches a later-added member is still found.
						i = -1;
					}
				}

			    // On broken entities only, a seam end that is not square becomes square when that
			    // endpoint meets a slice line. The new entity replaces the old one only in
			    // currentIsland, so brokenEntities keeps the original.
			    for (var i = 0; i < currentIsland.Count; i++)
			    {
			        var entity = currentIsland[i];
			        if (!brokenEntities.Contains(entity) || !entity.HasSeam)
			            continue;

			        if (entity.Seam.StartStyle == SeamStyle.Square && entity.Seam.EndStyle == SeamStyle.Square)
			            continue;

			        var changed = false;

			        if (entity.Seam.StartStyle != SeamStyle.Square && EntityStartConnectsToEntities(entity, allSlices))
			        {
			            entity = entity.With(seam: entity.Seam.WithStartStyle(SeamStyle.Square));
			            changed = true;
			        }

			        if (entity.Seam.EndStyle != SeamStyle.Square && EntityEndConnectsToEntities(entity, allSlices))
			        {
			            entity = entity.With(seam: entity.Seam.WithEndStyle(SeamStyle.Square));
					    changed = true;
			        }

					if (changed)
						currentIsland[i] = entity;
			    }

				// Entities whose bounds lie wholly inside the island's bounding box join the
				// island even when they do not touch it. i-- keeps the index on the element that
				// shifted into the removed slot.
				var islandBounds = new EntityCollection(currentIsland).GetBounds();
				for (var i = 0; i < remainingEntities.Count; i++)
				{
					if (islandBounds.Contains(remainingEntities[i].GetBounds()))
					{
						currentIsland.Add(remainingEntities[i]);
						remainingEntities.RemoveAt(i);
						i--;
					}
				}

				// Single-entity islands are discarded, and that entity appears in no returned
				// island.
				if (currentIsland.Count > 1)
				{
					islands.Add(currentIsland);
				}
			}

			return islands;
		}

		/// <summary>
		/// Does nothing when newLayer has no tool reference. Each perimeter entity is moved to
		/// newLayer when its current tool's process type differs from newLayer's. A seamed entity
		/// has its seam layer changed, and any other entity has its own layer changed. Entities
		/// whose process type already matches stay as they are.
		/// </summary>
		public static void ConvertPerimeterLayer(Pattern pattern, Layer newLayer, ReadOnlyDictionary<Layer,ToolReference> toolReferences)
		{
		    if (!toolReferences.TryGetValue(newLayer, out var thisToolReference))
		        return;

		    var type = thisToolReference.ProcessType;
			var groups = pattern.GetGroupedEntities(DirectionConstraint.None, CycleGroups.All);
			var perimeter = groups.Perimeter;
			foreach (var entity in perimeter)
			{
				if (entity.HasSeam)
				{
				    if (toolReferences[entity.Seam.Layer].ProcessType != type)
					{
						pattern.Entities.ReplaceEntity(entity, entity.With(seam: entity.Seam.WithLayer(newLayer)));
					}
				}
				else
				{
				    if (toolReferences[entity.Layer].ProcessType != type)
					{
						pattern.Entities.ReplaceEntity(entity, entity.With(newLayer));
					}
				}
			}
		}

		public static DiscreteEntity ReferenceTextForPattern(Pattern pattern, SlicerSettings settings, string patternName, Layer layer)
		{
			// The name is centred on the pattern's box perimeter bounds and rotated 270° for
			// vertical slicing or 0° otherwise, with height PatternNameSize.
			var orientation = settings.SliceDirection == AlignmentDirection.Vertical ? CallabexMath.ToRadians(270) : CallabexMath.ToRadians(0);
			return new TextEntity(layer, new List<Layer>().AsReadOnly(), pattern.GetBoxPerimeterBounds().Center, orientation, patternName, settings.PatternNameSize);
		}

		/// <summary>
		/// Returns the pattern unchanged when its perimeter is not closed. Otherwise it regroups
		/// the perimeter with a clockwise constraint and puts each clockwise entity in place of the
		/// original at the same index. It changes and returns the same pattern object.
		/// </summary>
		public static Pattern PatternWithClockwisePerimeter(Pattern pattern)
		{
			var groups = pattern.GetGroupedEntities(DirectionConstraint.None, CycleGroups.All);
			if (!groups.PerimeterIsClosed)
				return pattern;

			var perimeter = new EntityCollection(groups.Perimeter);
			var perimeterGroups = perimeter.GetGroupedEntities(pattern.PerimeterOptions, DirectionConstraint.Clockwise, CycleGroups.All);
			var cw = perimeterGroups.Perimeter;
			var perimeterIndex = cw.IndexOf((ContinuousEntity)perimeter[0]);
			// Rotates the clockwise list so it starts with the original first entity. For example,
			// [c, a, b] with a at index 1 becomes [a, b, c]. An index of 0 or -1 leaves the order
			// as it is.
			if (perimeterIndex > 0)
				cw = cw.Skip(perimeterIndex).Concat(cw.Take(perimeterIndex)).ToList().AsReadOnly();

			for (var i = 0; i < perimeter.Count; i++)
			{
				var oldEntity = perimeter[i];
				var newEntity = cw[i];

				// Only entries that are a different object from the original are replaced.
				if (!ReferenceEquals(oldEntity, newEntity))
				{
					pattern.Entities.ReplaceEntity(oldEntity, newEntity);
				}
			}

			return pattern;
		}
	}
}
