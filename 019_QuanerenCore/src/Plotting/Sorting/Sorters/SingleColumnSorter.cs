using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting.Sorting.Collections;

namespace Quaneren.Core.Plotting.Sorting.Sorters
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/plotting")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305", Justification = "Passing data types between V2 and Core")]
    public abstract class SingleColumnSorter : SorterBase
    {
        /// <summary>
        /// Matches the field's default width.
        /// </summary>
        public static PositiveDouble DefaultColumnWidth = new PositiveDouble(20d);

        /// <summary>
        /// Serialized under this name; renaming the data member breaks stored sorter settings.
        /// </summary>
        [DataMember(Name = "ColumnWidth")]
        private readonly PositiveDouble _columnWidth = new PositiveDouble(20d);

        protected SingleColumnSorter()
        {

        }

        protected SingleColumnSorter(PositiveDouble columnWidth)
        {
            _columnWidth = columnWidth;
        }

        public PositiveDouble ColumnWidth => _columnWidth;

        public override TablePass<Entity> Sort(TablePass<Figure> tablePass, Point2d startPoint, ToolMap toolMap)
        {
            // Used to track which figures have been sorted
            HashSet<Figure> sortedFigures = new HashSet<Figure>();

            List<PatternGroupingList<Entity>> pgs = new List<PatternGroupingList<Entity>>();

            RectangleBuilder rectangleBuilder = new RectangleBuilder();
            foreach (var copyComponent in tablePass)
            {
                foreach (FigureCollection figCollection in copyComponent)
                    rectangleBuilder.Include(figCollection.GetBounds());
            }

            var bounds = rectangleBuilder.GetBounds();

            // The start point only decides the starting side; the offset is then replaced by a
            // column boundary or the right edge.
            double columnOffset = startPoint.X;

            // Find which side of the table to start on
            bool sortLeft = columnOffset < (bounds.Min.X + bounds.Max.X) / 2;

            // If we are sorting from the left, start on the left
            // Otherwise, start on the right
            columnOffset = sortLeft
                                ? Math.Floor(Math.Max(bounds.Min.X, 0) / ColumnWidth) * ColumnWidth
                                : bounds.Max.X + 0.02; // this should be <= some arbitrary starting point right

            // The loop runs while the offset stays within one column width outside the bounds, so
            // the last partial column is still visited. Each pass first moves the offset by one
            // width, so the offset marks the far edge of the column being gathered.
            while (columnOffset <= bounds.Max.X + ColumnWidth && columnOffset >= bounds.Min.X - ColumnWidth)
            {
                List<FigureCollection> columnFigures;

                if (sortLeft)
                {
                    columnOffset += ColumnWidth;
                    // Every collection reaching into the column is picked; figures belonging to
                    // other columns are filtered out per figure below.
                    columnFigures = (from copyComponent in tablePass
                                         from figCollection in copyComponent
                                         select new
                                         {
                                             copyComponent,
                                             figCollection
                                         }
                                         into a
                                         let col = (FigureCollection) a.figCollection
                                         where col.GetLeftmost() <= columnOffset
                                         select col).ToList();
                }
                else
                {
                    columnOffset -= ColumnWidth;
                    columnFigures = (from copyComponent in tablePass
                                         from figCollection in copyComponent
                                         select new
                                         {
                                             copyComponent,
                                             figCollection
                                         }
                                         into a
                                         let col = (FigureCollection) a.figCollection
                                         where col.GetRightmost() >= columnOffset
                                         select col).ToList();
                }

                // Casts assume 0 and 1 map to the enum members for the near side; the vertical
                // side follows from which half of the bounds holds the start point.
                var firstElement = sortLeft ? 0 : 1;
                var secondElement = startPoint.Y < (bounds.Min.Y + bounds.Max.Y) / 2 ? 0 : 1;
                IComparer<FigureCollection> comparer = new ColumnFigureCollectionComparer((HorizontalOrder) firstElement, (VerticalOrder) secondElement, tablePass.SortingOptions.ElementOptimization == ElementOptimization.AllowReversal);

                columnFigures.Sort(comparer);
                List<PatternElements<Entity>> pes = new List<PatternElements<Entity>>();
                foreach (var figureCollection in columnFigures)
                {
                    FigureCollection columnFigure;

                    // First, we need to remove the figures that don't belong in this column
                    if (sortLeft)
                        columnFigure = new FigureCollection(
                            figureCollection.PatternInfo,
                            figureCollection.Where(figure => !sortedFigures.Contains(figure)
                                                             && figure.GetLeftEdge() <=
                                                             columnOffset + 0.02 &&
                                                             figure.GetLeftEdge() >=
                                                             columnOffset - ColumnWidth - 0.02));
                    else
                        columnFigure = new FigureCollection(
                            figureCollection.PatternInfo,
                            figureCollection.Where(figure => !sortedFigures.Contains(figure)
                                                             && figure.GetRightEdge() >=
                                                             columnOffset - 0.02 &&
                                                             figure.GetRightEdge() <=
                                                             (double) (columnOffset + ColumnWidth + 0.02)));

                    // Add them to the sortedFigure list
                    sortedFigures.UnionWith(columnFigure);

                    // If this column has figures to sort,
                    // let the implementation decide how to sort them
                    if (columnFigure.Any())
                    {
                        // Extract any internal figures that contain printed text entities
                        // This should fix a case where printed internal figures are being sorted
                        // after the rest of the external figure
                        columnFigure = SortFiguresBasedOnPrintedEntities(columnFigure, toolMap);

                        // Allow nearest neighbor distances below the ColumnWidth
                        // This is particularly important for perimeters that can be extremely close to each other
                        foreach (var possPerimeter in columnFigure.Where(c => (c.HasInternals == false) && (c.EntitiesArePerimeter == false)))
                        {
                            // A figure made only of printed discrete text skips the nearest
                            // neighbour offset, so labels closer together than a column width are
                            // still ordered by distance.
                            if (possPerimeter.Entities.All(e => toolMap[e.Layer].ProcessType == ProcessType.Print && e is IDiscreteTextEntity))
                            {
                                possPerimeter.SkipNearestNeighborDistanceOffset = true;
                            }
                        }

                        IList<Entity> sortedEntities = GetSortedEntities(columnFigure, startPoint);

                        // The end of this column's sorted entities becomes the start point for the
                        // next collection, so each sort continues from where the previous one
                        // stopped.
                        startPoint = sortedEntities.GetLastPoint();

                        pes.Add(new SortedEntityCollection(figureCollection.PatternInfo, sortedEntities));
                    }
                }

                // Columns that contribute no figures add no grouping.
                if (pes.Any())
                    pgs.Add(new PatternGroupingList<Entity>(pes, tablePass.SortingOptions));
            }

            return new TablePass<Entity>(pgs, tablePass.SortingOptions, tablePass.TablePassOptions, tablePass.Bounds);
        }

        /// <summary>
        /// Returns a new collection, but the figures' entity lists are altered in place by the
        /// extraction.
        /// </summary>
        private static FigureCollection SortFiguresBasedOnPrintedEntities(
            FigureCollection columnFigures,
            ToolMap toolMap)
        {
            var resultingCollection = new List<Figure>(columnFigures.Count);
            foreach (var figure in columnFigures)
            {
                // Skip non-internal figures, they don't have internals we can sort
                if (!figure.HasInternals)
                {
                    resultingCollection.Add(figure);
                    continue;
                }

                // Extract printed text entities (e.g. labels, barcodes)
                var printedEntities = ExtractPrintedTextEntitiesFromFigure(figure, true, toolMap);

                // We found some printed text entities hidden in the internals, top level, or middle. 
                // We need to create a figure-collection for sorting, with a single entity per figure.
                // The best solution is to extract those entities and create internal outline figures to hold them.
                if (printedEntities.Any())
                {
                    // Each extracted entity gets its own figure with no internals, so it can be
                    // placed on its own.
                    var printedEntityFigures = printedEntities.Select(e => new Figure(
                        figure.PatternInfo,
                        new EntityCollection(e),
                        new Figure[0],
                        figure.SortingOptions,
                        false,
                        null,
                        false
                        )
                    {
                        // In the rare case that a perimeter contains discrete text entities, 
                        // it needs to be sorted without regard for nearest neighbor distance.
                        SkipNearestNeighborDistanceOffset = true
                    }).ToArray();

                    // The new figures are attached to the outer figure; the internals they came
                    // from may now be empty.
                    var finalFigure = figure.WithAdditionalInternals(printedEntityFigures);

                    // Remove any internal figures that only contain empty internals.
                    finalFigure = RemoveEmptyInternals(finalFigure);

                    resultingCollection.Add(finalFigure);
                }

                // All good, nothing needs to be extracted
                else
                    resultingCollection.Add(figure);
            }

            return new FigureCollection(columnFigures.PatternInfo, resultingCollection);
        }

        /// <summary>
        /// The top level keeps its own entities; only nested figures give up printed text. Entities
        /// are removed by index from the end so removal does not shift entries still to be checked.
        /// The result lists each figure's matches in reverse order.
        /// </summary>
        private static IReadOnlyList<Entity> ExtractPrintedTextEntitiesFromFigure(Figure figure, bool isTopLevel, ToolMap toolMap)
        {
            var result = new List<Entity>();
            if (!isTopLevel)
            {
                for (int i = figure.Entities.Count - 1; i >= 0; i--)
                {
                    var entity = figure.Entities[i];
                    if (toolMap[entity.Layer].ProcessType == ProcessType.Print && (entity is IDiscreteTextEntity))
                    {
                        result.Add(entity);
                        figure.Entities.RemoveAt(i);
                    }
                }
            }

            if (figure.HasInternals)
            {
                foreach (var internalFigure in figure.Internals)
                {
                    result.AddRange(ExtractPrintedTextEntitiesFromFigure(internalFigure, false, toolMap));
                }
            }

            return result;
        }

        /// <summary>
        /// Drops internal figures with neither entities nor surviving internals, checking leaves
        /// first; a figure without internals is returned unchanged.
        /// </summary>
        private static Figure RemoveEmptyInternals(Figure figure)
        {
            if (!figure.HasInternals)
                return figure;

            var resultingInternals = new List<Figure>();
            foreach (var internalFigure in figure.Internals)
            {
                // This figure has no internals, keep it only if it has entities
                if (!internalFigure.HasInternals)
                {
                    if (internalFigure.Entities.Any())
                        resultingInternals.Add(internalFigure);

                    continue;
                }

                // If this figure has internals, recurse until we hit the leaves
                var ifig = RemoveEmptyInternals(internalFigure);
                // A branch is kept if anything survives beneath it or it still holds entities of
                // its own.
                if (ifig.HasInternals || ifig.Entities.Any())
                    resultingInternals.Add(ifig);
            }

            // Return a copy of this figure's internals
            return figure.WithInternals(
                new FigureCollection(figure.PatternInfo, resultingInternals));
        }
    }
}
