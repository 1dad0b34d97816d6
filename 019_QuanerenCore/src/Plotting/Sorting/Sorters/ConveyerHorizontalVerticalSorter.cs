/*
 * Turns a conveyor frame of figures into a frame of entities with one grouping, ordered for
 * plotting. Sort sets aside the cut-off line figure and splits every other figure's entities into
 * mark, other, cut and perimeter-cut buckets by the process type of their layer's tool. It then
 * sorts the buckets in that order. Each bucket is split into groups by GroupForSorting, and each
 * group is ordered by the nearest-neighbor sorter, which moves the shared _currentPosition so each
 * group starts where the last one ended. Sort must set _sortingOptions and _currentPosition before
 * the helpers read them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Exceptions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Core.Plotting.Sorting.Extensions;

namespace Quaneren.Core.Plotting.Sorting.Sorters
{
    public class ConveyerHorizontalVerticalSorter : Sorter
    {
        /// <summary>
        /// Set from the frame at the start of each Sort call and read by SplitFigureIntoToolGroups
        /// and GroupForSorting.
        /// </summary>
        private SortingOptions _sortingOptions;
        private readonly ToolMap _toolMap;
        /// <summary>
        /// Passed by ref into the nearest-neighbor sorter, so the end point of one group becomes
        /// the start of the next group, across buckets, within one Sort call.
        /// </summary>
        private Point2d _currentPosition;

        public ConveyerHorizontalVerticalSorter(ToolMap toolMap)
        {
            _toolMap = toolMap;
        }


        public override TablePass<Entity> Sort(TablePass<Figure> tablePass, Point2d startPoint, ToolMap toolMap)
        {
            // Any table pass that is not a ConveyerFrame is rejected with an ArgumentException.
            var frame = tablePass as ConveyerFrame<Figure>;
            if (frame == null)
                throw new ArgumentException("Non-conveyor table sent to sort method", "tablePass");
            _currentPosition = startPoint;
            _sortingOptions = frame.SortingOptions;

            var cutEntities = new List<Entity>();
            var markEntities = new List<Entity>();
            var otherEntities = new List<Entity>();
            var perimeterCutEntities = new List<Entity>();

            // Only one cut-off figure is kept. If several match, the last one seen replaces the
            // earlier ones.
            Figure cutOffFigure = null;

            //Need to separate figures from cut off markings (these are handled separately)
            //Then organize by tool groups.  Order by tool groups.  Group each tool group and order by
            //geometry.  Add the cut off marking at the end
            foreach (PatternGroupingList<Figure> fc in frame)
            {
                foreach (PatternElements<Figure> ec in fc)
                {
                    // A cut-off line is an element group holding exactly one figure with exactly
                    // one entity, whose pattern name equals the cut-off line pattern name. That
                    // figure skips tool splitting.
                    if (ec.Count == 1 && ec[0].Entities.Count == 1 &&
                        ec[0].PatternInfo.PatternName ==
                        PlotPatternInfo.CutOffLinePatternInfo.PatternName)
                    {
                        cutOffFigure = ec[0];
                        continue;
                    }
                    foreach (Figure fig in ec)
                    {
                        SplitFigureIntoToolGroups(fig, perimeterCutEntities, cutEntities, markEntities, otherEntities);
                    }
                }
            }

            var sortedToolGroups = new List<PatternElements<Entity>>();
            // Buckets go in a fixed order: marks, other processes, cuts, then perimeter cuts. Only
            // the two cut buckets ask for horizontal and vertical grouping. Empty buckets are
            // skipped, so no empty element groups are added.
            if (markEntities.Count > 0)
                sortedToolGroups.AddRange(SortToolGroup(markEntities, frame.SortingOptions, false));
            if (otherEntities.Count > 0)
                sortedToolGroups.AddRange(SortToolGroup(otherEntities, frame.SortingOptions, false));
            if (cutEntities.Count > 0)
                sortedToolGroups.AddRange(SortToolGroup(cutEntities, frame.SortingOptions, true));
            if (perimeterCutEntities.Count > 0)
                sortedToolGroups.AddRange(SortToolGroup(perimeterCutEntities, frame.SortingOptions, true));
            if (cutOffFigure != null)
                sortedToolGroups.Add(new PatternElements<Entity>(new PlotPatternInfo(PlotPatternInfo.CutOffLinePatternInfo.PatternName, true),cutOffFigure.Entities));

            PatternGroupingList<Entity> bigOlPatternGroupingList =
                new PatternGroupingList<Entity>(sortedToolGroups, frame.SortingOptions);

            // The output frame holds the single combined grouping and keeps the input's frame
            // width, advance distance and sorting options.
            return
                new ConveyerFrame<Entity>(new List<PatternGroupingList<Entity>> {bigOlPatternGroupingList},frame.FrameWidth,frame.AdvanceDistance, frame.SortingOptions);
        }

        /// <summary>
        /// The bucket is split into groups, and each group is sorted nearest-neighbor in the order
        /// the groups were produced. The results are joined into one element group with an empty
        /// pattern name. Sort passes frame.SortingOptions, which is the same object stored in
        /// _sortingOptions.
        /// </summary>
        private IEnumerable<PatternElements<Entity>> SortToolGroup(IEnumerable<Entity> toolGroup, SortingOptions sortingOptions, bool requiresGrouping)
        {

            var sorted = new List<Entity>();
            IEnumerable<List<Entity>> groups = GroupForSorting(toolGroup, _sortingOptions.HorizontalVerticalTolerence, requiresGrouping);
            foreach (List<Entity> group in groups)
            {
                // The group order matters because each group starts from wherever the previous
                // group left _currentPosition.
                IEnumerable<Entity> subSorted = NearestNeighborEntitySorter.SortEntities(group, sortingOptions, ref _currentPosition);
                sorted.AddRange(subSorted);
            }

            return new List<PatternElements<Entity>>{new PatternElements<Entity>(new PlotPatternInfo("", true),sorted )};
        }

        private void SplitFigureIntoToolGroups(Figure figure, ICollection<Entity> perimeterCutEntities, ICollection<Entity> cutEntities, ICollection<Entity> markEntities, ICollection<Entity> otherEntities)
        {
            // Internal figures are handled first and get cutEntities in place of the perimeter
            // bucket. As a result, only the top-level figure's perimeter cuts can reach
            // perimeterCutEntities, and internal entities are added before the figure's own
            // entities.
            foreach (Figure f in figure.Internals)
            {
                SplitFigureIntoToolGroups(f, cutEntities, cutEntities, markEntities, otherEntities);

            }
            foreach (Entity e in figure.Entities)
            {
                // The layer lookup uses the map given to the constructor. An entity whose layer is
                // missing from that map goes into no bucket.
                if (_toolMap.ContainsKey(e.Layer))
                {
                    Tool tool = _toolMap[e.Layer];
                    switch (tool.GetTrueTool.ProcessType)
                    {
                        case ProcessType.Cut:
                            // Perimeter cuts are split out only under EnforceInsideOut. Their
                            // bucket is sorted after all the other cuts.
                            if (figure.EntitiesArePerimeter && _sortingOptions.CycleOptimization == CycleOptimization.EnforceInsideOut)
                            {
                                perimeterCutEntities.Add(e);
                            }
                            else
                            {
                                cutEntities.Add(e);
                            }
                            break;
                        case ProcessType.Mark:
                            markEntities.Add(e);
                            break;
                        case ProcessType.Inkjet:
                        case ProcessType.Print:
                        case ProcessType.Drill:
                        case ProcessType.Notch:
                        case ProcessType.Crease:
                        case ProcessType.Punch:
                        case ProcessType.Reference:
                            otherEntities.Add(e);
                            break;
                        default:
                            // Any process type not listed above throws LayerException, which names
                            // the type and the layer.
                            throw new LayerException(String.Format("Unknown process type \"{0}\" for layer \"{1}\".", tool.GetTrueTool.ProcessType, e.Layer.Name));
                    }

                }
            }
        }

        /// <summary>
        /// Groups figures for sorting based on the processing options
        /// </summary>
        /// <param name="entities">The entities to group.</param>
        /// <param name="tolerance">The tolerance for horizontal and vertical detection.</param>
        /// <param name="requiresGrouping">Whether the tool requires horizontal and vertical grouping.</param>
        /// <returns>The groups of entities to sort.</returns>
        private IEnumerable<List<Entity>> GroupForSorting(IEnumerable<Entity> entities, double tolerance, bool requiresGrouping)
        {
            var groups = new List<List<Entity>>();
            // If horizontal and vertical grouping does not apply and common-line removal is off,
            // the whole bucket becomes one group. For example, the mark bucket with
            // RemoveCommonLines off is returned as a single unchanged group.
            if (!(_sortingOptions.HorizontalVerticalSortingEnabled & requiresGrouping) && !_sortingOptions.RemoveCommonLines)
            {
                groups.Add(entities.ToList());
                return groups;
            }
            var discreteEntities = new List<Entity>();
            var continuousEntities = new List<ContinuousEntity>();

            foreach (var e in entities)
            {
                // Only continuous entities go on to horizontal and vertical extraction. Everything
                // else stays in the discrete list.
                var line = e as ContinuousEntity;
                if (line != null)
                {
                    continuousEntities.Add(line);
                }
                else
                {
                    discreteEntities.Add(e);
                }
            }

            var horizontalElements = new List<LineEntity>();
            var verticalElements = new List<LineEntity>();
            var commonElements = new List<LineEntity>();
            var otherCutEntities = new List<ContinuousEntity>();

            // The continuous entities are split across the horizontal, vertical, common and other
            // lists using the given tolerance.
            EntityCollections.ExtractHorizontalAndVertical(continuousEntities, horizontalElements, verticalElements,
                                                           commonElements, otherCutEntities, false, tolerance);
            if (_sortingOptions.RemoveCommonLines)
            {
                // When RemoveCommonLines is set, each line list is replaced by its combined
                // version using CommonLineTolerence.
                horizontalElements = EntityCollections.CombineHorizontalLines(horizontalElements, _sortingOptions.CommonLineTolerence);
                verticalElements = EntityCollections.CombineVerticalLines(verticalElements, _sortingOptions.CommonLineTolerence);
                commonElements = EntityCollections.CombineCommonLines(commonElements, _sortingOptions.CommonLineTolerence);
            }
            // Common elements join the other cut entities, so they are sorted with the Other group
            // and not with the horizontal or vertical groups.
            otherCutEntities.AddRange(commonElements);


            //If the processing tool requires horizontal or vertical separation (presumably engraving),
            //group the horizontal and vertical lines separately, then sort within those groups
            if (_sortingOptions.HorizontalVerticalSortingEnabled & requiresGrouping)
            {
                // One group is added per entry, in the order the options list them. A kind that is
                // not listed gets no group, and a kind listed twice appears twice.
                foreach (HorizontalVerticalSortingOrder sortOrder in _sortingOptions.HorizontalVerticalSortOrdering)
                {
                    switch (sortOrder)
                    {
                        case HorizontalVerticalSortingOrder.Horizontal:
                            groups.Add(horizontalElements.Cast<Entity>().ToList());
                            break;
                        case HorizontalVerticalSortingOrder.Vertical:
                            groups.Add(verticalElements.Cast<Entity>().ToList());
                            break;
                        case HorizontalVerticalSortingOrder.Discrete:
                            groups.Add(discreteEntities);
                            break;
                        case HorizontalVerticalSortingOrder.Other:
                            groups.Add(otherCutEntities.Cast<Entity>().ToList());
                            break;
                        default:
                            // A value outside the four known orderings throws
                            // InvalidEnumArgumentException.
                            throw new InvalidEnumArgumentException(String.Format("Unknown {0} value: {1}", "HorizontalVerticalSortingOrder", sortOrder));
                    }
                }
            }
            else
            {
                // Reached when only common-line removal applies. Everything is rejoined into one
                // group: discrete, other, horizontal, then vertical.
                groups.Add(discreteEntities.Concat(otherCutEntities).Concat(horizontalElements).Concat(verticalElements).ToList());
            }
            return groups;
        }


    }


}
