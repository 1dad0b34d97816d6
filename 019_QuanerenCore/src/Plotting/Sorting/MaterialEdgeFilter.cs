/*
 * Strips geometry that lies along the top or bottom edge of the material from plotted perimeter
 * results, judging each line by its endpoint Y values. RemoveEntitiesOnMaterialEdge drives this
 * for each result. FindLinesOnMaterialEdge marks whole edge lines for removal, and
 * FilterPolySegmentsOnMaterialEdge maps each poly that has edge segments to line entities for its
 * other segments. Both fill one dictionary per collection, and ReplaceChangedEntities then applies
 * it in order. Perimeter and internal entities use separate dictionaries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Plotting.Sorting
{
    public static class MaterialEdgeFilter
    {
        /// <summary>
        /// True only when both endpoints sit in the same band: Y at most the tolerance, or Y at
        /// least width minus tolerance. With tolerance 0.5 and width 100, the line (0,0.2)-(50,0.4)
        /// counts, but (0,0.2)-(50,99.8) does not, because its ends lie in different bands. X is
        /// not checked.
        /// </summary>
        private static bool LineIsOnMaterialEdge(Line2d line, SortingOptions sortingOptions, double materialWidth)
        {
            return ((line.A.Y <= sortingOptions.MaterialEdgeTolerance && line.B.Y <= sortingOptions.MaterialEdgeTolerance) ||
                    (line.A.Y >= materialWidth - sortingOptions.MaterialEdgeTolerance && line.B.Y >= materialWidth - sortingOptions.MaterialEdgeTolerance));
        }

        /// <summary>
        /// Rebuilds the collection in its original order. Each entity found in the map is swapped
        /// for its replacement list, or dropped when that list is null or empty, and entities not
        /// in the map are kept. An empty map returns the same instance unchanged.
        /// </summary>
        static ReadOnlyCollection<T> ReplaceChangedEntities<T>(ReadOnlyCollection<T> collection, IReadOnlyDictionary<T, List<T>> replacements)
            where T : Entity
        {
            if (!replacements.Any())
            {
                return collection;
            }

            var newCollection = new List<T>();
            foreach (var entity in collection)
            {
                List<T> entityReplacements;
                if (replacements.TryGetValue(entity, out entityReplacements))
                {
                    if (entityReplacements?.Count > 0)
                    {
                        newCollection.AddRange(entityReplacements);
                    }
                }
                else
                {
                    newCollection.Add(entity);
                }
            }
            return newCollection.AsReadOnly();
        }

        static void FindLinesOnMaterialEdge<T>(
            IEnumerable<T> entities, double nestWidth,
            SortingOptions sortingOptions, IDictionary<T, List<T>> linesFound)
            where T : Entity
        {
            var linesOnMaterialEdge = entities.Where(e => e is LineEntity line && LineIsOnMaterialEdge(line.Geometry, sortingOptions, nestWidth));
            foreach (var line in linesOnMaterialEdge)
            {
                // A null value tells ReplaceChangedEntities to drop the line with nothing in its
                // place.
                linesFound[line] = null;
            }
        }

        static bool PolyHasSegmentsOnMaterialEdge<T>(
            PolyEntity poly, SortingOptions sortingOptions, double nestWidth, out List<T> replacements)
            where T : Entity
        {
            var nonMaterialEdgeGeometry = poly.Geometry.Segments.Where(line => 
                    !LineIsOnMaterialEdge(line, sortingOptions, nestWidth))
                .ToList();

            // No segment lay on an edge, so the poly stays as it is and gets no entry.
            if (nonMaterialEdgeGeometry.Count == poly.Geometry.Segments.Count())
            {
                replacements = null;
                return false;
            }

            // Each kept segment becomes its own line entity on the poly's layer, with a copied
            // secondary layer list and an empty seam. If every segment was on an edge this list is
            // empty, and the poly is removed outright.
            replacements = nonMaterialEdgeGeometry.Select(line =>
                    new LineEntity(
                        poly.Layer,
                        new List<Layer>(poly.SecondaryLayers).AsReadOnly(),
                        line, Seam.EmptySeam, DynamicEntityCollection.EmptyCollection,
                        null, -1, null, null, false)).Cast<T>().ToList();
            return true;
        }

        static void FilterPolySegmentsOnMaterialEdge<T>(
            IEnumerable<T> entities, double nestWidth,
            SortingOptions sortingOptions, IDictionary<T, List<T>> segmentReplacements)
            where T : Entity
        {
            var polyEntities = entities.Where(e => e is PolyEntity);
            foreach (var entity in polyEntities)
            {
                if (!(entity is PolyEntity poly) ||
                    !PolyHasSegmentsOnMaterialEdge<T>(poly, sortingOptions, nestWidth, out var replacements))
                {
                    continue;
                }

                segmentReplacements[entity] = replacements;
            }
        }

        public static List<PlotPerimeterResult> RemoveEntitiesOnMaterialEdge(
            Nest nest,
            SortingOptions sortingOptions,
            List<PlotPerimeterResult> framePerimeterResults)
        {
            var result = new List<PlotPerimeterResult>();
            foreach (var patternResult in framePerimeterResults)
            {
                var perims =
                    new Dictionary<ContinuousEntity, List<ContinuousEntity>>();

                var replacements =
                    new Dictionary<Entity, List<Entity>>();

                FindLinesOnMaterialEdge(patternResult.Perimeter, nest.Width, sortingOptions, perims);
                FilterPolySegmentsOnMaterialEdge(patternResult.Perimeter, nest.Width, sortingOptions, perims);

                FindLinesOnMaterialEdge(patternResult.Internals, nest.Width, sortingOptions, replacements);
                FilterPolySegmentsOnMaterialEdge(patternResult.Internals, nest.Width, sortingOptions, replacements);

                // Results with nothing on an edge are passed through as the same object; the
                // others are rebuilt with the same PatternInfo.
                if (perims.Count == 0 && replacements.Count == 0)
                {
                    result.Add(patternResult);
                }
                else
                {
                    var newPerimeterEntities =
                        ReplaceChangedEntities(patternResult.Perimeter, perims);
                     
                    var remainingEntities =
                        ReplaceChangedEntities(patternResult.Internals, replacements);

                    result.Add(new PlotPerimeterResult(
                        patternResult.PatternInfo, newPerimeterEntities, remainingEntities));
                }
            }

            return result;
        }
    }
}
