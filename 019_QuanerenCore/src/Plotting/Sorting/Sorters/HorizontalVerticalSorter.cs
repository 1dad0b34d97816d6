/*
 * Turns each group of figures into a group of sorted entities, ordering every FigureCollection
 * through GetSortedEntities and passing the last point of one collection in as the start of the
 * next, across group boundaries too. Elements that are not FigureCollections are skipped and
 * groups left empty are dropped; the returned pass keeps the input's options and bounds.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting.Sorting.Collections;

using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities.Extensions;


namespace Quaneren.Core.Plotting.Sorting.Sorters
{
    /// <summary>
    /// Sorts entities horizontally then vertically.
    /// </summary>
    public class HorizontalVerticalSorter : SorterBase
    {
        public override TablePass<Entity> Sort(TablePass<Figure> passComponent, Point2d startPoint, ToolMap toolMap)
        {
            var sortedPatternGroups = new List<PatternGroupingList<Entity>>();
            Point2d curPosition = startPoint;

            foreach (PatternGroupingList<Figure> group in passComponent)
            {
                var entities = new List<PatternElements<Entity>>();
                foreach (PatternElements<Figure> collection in group)
                {
                    if (collection is FigureCollection figureCollection)
                    {
                        var sortedEntities = GetSortedEntities(figureCollection, curPosition);
                        // The position is threaded on rather than reset per group, so each
                        // collection starts where the previous one finished.
                        curPosition = sortedEntities.GetLastPoint();
                        entities.Add(new SortedEntityCollection(figureCollection.PatternInfo, sortedEntities));
                    }
                }
                if (entities.Any())
                {
                    sortedPatternGroups.Add(new PatternGroupingList<Entity>(entities, passComponent.SortingOptions));
                }
            }

            return new TablePass<Entity>(sortedPatternGroups, passComponent.SortingOptions, passComponent.TablePassOptions, passComponent.Bounds);
        }
    }
}
