/*
 * Reads the fiducial and cut information a printed pattern needs from its entities. It collects
 * fiducial centers, with each entity group collapsed into one center, and looks up the master
 * fiducial. It also selects the cut-path entities and derives the fiducial diameter. Every
 * fiducial lookup goes through FiducialLayer.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Vision;
using Quaneren.Vision.ImageProcessing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.PrintedGraphics
{
    public static class PatternUtilities
    {
        public static IReadOnlyList<FiducialLocation> GetFiducialCenters(Pattern pattern)
        {
            // Tracks entities already reported, so a fiducial group yields one location instead of
            // one per member.
            var processedEntities = new HashSet<Entity>();
            var result = new List<FiducialLocation>();
            foreach (var entity in pattern.Entities)
            {
                if (processedEntities.Contains(entity) || !FiducialLayer.EntityIsFiducial(entity, out var fiducialEntity))
                {
                    continue;
                }

                // A fiducial in an entity group is reported at the center of the bounding box of
                // every entity that shares that group layer.
                var entityGroupLayer = fiducialEntity.SecondaryLayers.FirstOrDefault(l => l is EntityGroupLayer);
                if (entityGroupLayer != null)
                {
                    // Entity is in an entity group
                    var fiducialGroupEntities = new EntityCollection(
                        pattern.Entities.Where(e => e.SecondaryLayers.Any(l => l == entityGroupLayer)));
                    var center = fiducialGroupEntities.GetBounds().Center;
                    result.Add(new FiducialLocation(center));
                    // All members of the group are marked, including any non-fiducial entities in
                    // it.
                    processedEntities.UnionWith(fiducialGroupEntities);
                    continue;
                }

                var loc = fiducialEntity.Center;
                var isMasterFid = FiducialLayer.EntityIsMasterFiducial(fiducialEntity);
                result.Add(new FiducialLocation(loc, isMasterFid));
                processedEntities.Add(fiducialEntity);
            }
            return result;
        }

        public static Point2d? GetMasterFiducialLocation(Pattern pattern)
        {
            var fiducialEntities = FiducialLayer
                .GetFiducialEntities(pattern.Entities)
                .ToList();
            // First look for a circle entity that is on the "Master" layer.
            foreach (var entity in fiducialEntities)
            {
                // The first fiducial on the master layer wins, even if there are several.
                if (FiducialLayer.EntityIsMasterFiducial(entity))
                {
                    return entity.Center;
                }
            }

            // If no master entities were found then find the master based on distance from all other points.
            var locations = fiducialEntities
                .Select(e => new FiducialLocation(e.Center))
                .ToList();
            // The fallback picks the master from the geometry of all fiducial centers. A negative
            // index means none qualifies, and null is returned.
            var masterIndex = VectorPointMatcher.GetMasterSetIndex(locations, enforceOrientation: true);
            if (masterIndex < 0)
            {
                return null;
            }
            return locations[masterIndex].Location;
        }

        public static IEnumerable<Entity> GetCutPaths(Pattern pattern, ReadOnlyDictionary<Layer, ToolReference> toolReferences)
        {
            // Evaluation is deferred. A layer missing from toolReferences throws
            // KeyNotFoundException when the sequence is enumerated, not at this call.
            return pattern.Entities.Where(e => toolReferences[e.Layer].ProcessType == ProcessType.Cut);
        }

        public static bool PatternHasFiducials(Pattern pattern)
        {
            return FiducialLayer
                .GetFiducialEntities(pattern.Entities)
                .Any();
        }

        public static double GetFiducialDiameter(Pattern pattern)
        {
            var fiducial = FiducialLayer
                .GetFiducialEntities(pattern.Entities)
                .FirstOrDefault();
            if (fiducial == null)
            {
                // Used when the pattern has no fiducials.
                return 1.0;
            }
            // The diameter is never less than 0.2. A radius of 0.05 gives 0.2, and a radius of
            // 0.15 gives 0.3.
            return Math.Max(fiducial.Geometry.Radius * 2, 0.2);
        }
    }
}
