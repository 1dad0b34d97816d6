/*
 * Builds the sorted, plottable process tree for a nest, and reports failures as a SortingResult
 * code instead of throwing. GetSortedTree checks the priority list type and gathers the tools the
 * nest needs, adding a mark tool when framing. It then checks that those tools can be mounted and
 * orders them by the desired priority. Conveyor plotters that are allowed to advance go through
 * GetConveyorFigureTree, which slices figures into conveyor frames. Every other plotter goes
 * through GetStaticFigureTree, which turns TimelineManager frames into table passes split at
 * PassBreak items. Either branch yields a Figure tree and possibly a sorter; GetSortedTree then
 * sorts each pass into entities, carrying a start point from pass to pass, and wraps the leaves as
 * PlottableEntityCollection objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Core.Plotting.Sorting.Sorters;
using Quaneren.Core.Entities.Notches;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.Properties;
using Quaneren.Plotting.Sorting.Extensions;


namespace Quaneren.Plotting.Sorting
{
    public static class ProcessTree
    {
        /// <summary>
        /// Both out parameters are assigned before the first early return, so callers always get
        /// the resolved tool map. Output stays null whenever the result is not a success.
        /// </summary>
        public static SortingResult GetSortedTree(Nest nest, QuanerenRectangularPlotter plotter, PriorityListContainer priorityList, ToolMap toolMap, PlotOptions plotOptions, SortingOptions sortOptions, Point2d start, out ToolMap resolvedToolMap, out IProcessTreeRoot<Entity> output)
        {
            output = null;
            resolvedToolMap = toolMap.WithMountableToolsAndResolvedMaps();

            IProcessTreeRoot<Figure> outputFigurePass1;
            SortingResult result;

            // Convert the priority list to a list of tool objects for moving around
            ToolCollection desiredToolPriority;
            // Only a ToolPriorityListContainer is supported; any other container returns
            // UnrecognizedPriorityListType together with its runtime type.
            if (priorityList is ToolPriorityListContainer toolPriorityList)
            {
                desiredToolPriority = new ToolCollection(((ToolPriorityList)toolPriorityList.Contents).Tools);
            }
            else
            {
                return new SortingResult(SortingResultCode.UnrecognizedPriorityListType, priorityList.GetType());
            }

            // Create the list of Tool requirements from the nest
            var perimeterPathOptions = new PerimeterPathOptions(plotOptions.InternalNotchExecutionStyle == ExecutionStyle.Inline, false);
            // Perimeter options treat internal notches as part of the perimeter path only when
            // their execution style is Inline; GetConveyorFigureTree builds the same options
            // again.
            var requiredTools = TimelineManager.GetToolList(nest, perimeterPathOptions, resolvedToolMap).ToList();

            // Ensure that if we're trying to frame the layout, a mark tool
            // is among the required tools so the frame can be plotted.
            if (sortOptions.EnableFraming && !requiredTools.HasMarkTool())
            {
                // When framing is enabled but no required tool is a mark tool, one is taken from
                // the resolved map; if the map has none, sorting fails with IncompatibleTools.
                var markTool = resolvedToolMap.GetMarkTool();
                if (markTool == null)
                {
                    return new SortingResult(SortingResultCode.IncompatibleTools, null, Resources.NoMarkToolsAvailable);
                }

                // The tool returned by GetTrueTool is added, not the map entry itself.
                requiredTools.Add(markTool.GetTrueTool);
            }

            // Set up the container for Mount Points
            var globalMountPointsContainer = new MountPointsContainer((IEnumerable<MountPoint>)plotter.MountPoints ?? plotter.MountPoints.ToList());

            // Every required tool, including the mark tool added for framing, must be mountable;
            // the rejected ones are listed in the error message.
            if (!globalMountPointsContainer.AreToolsMountable(requiredTools, out var rejectedTools))
            {
                return new SortingResult(SortingResultCode.IncompatibleTools, null, string.Format(Resources.RejectedToolsSortResult, rejectedTools.ToolListAsString()));
            }

            // Order the tools such that all required items are included in the list
            var orderedToolList = new ToolCollection(TimelineManager.OrderedToolList(desiredToolPriority, requiredTools));

            // The delegates below capture tempToolMap, which refers to the same map as
            // resolvedToolMap.
            var tempToolMap = resolvedToolMap;
            // The conveyor path is used only when the plotter is a conveyor and advancing is not
            // disabled; a conveyor with DoNotAdvanceConveyer set is sorted as a static table.
            if (plotter.IsConveyor && !plotOptions.DoNotAdvanceConveyer)
            {
                result = GetConveyorFigureTree(orderedToolList, nest, plotter, resolvedToolMap, plotOptions, sortOptions, out outputFigurePass1);
                if (result.ResultCode != SortingResultCode.Success)
                {
                    return result;
                }

                // A sorter supplied by the figure-tree step wins. Otherwise a nearest-neighbour
                // single-column sorter is used, with the configured column width when it is
                // positive and SingleColumnSorter.DefaultColumnWidth when it is zero or negative.
                Sorter conveyorSorter = result.Sorter ?? new ConveyerNearestNeighborSingleColumnSorter(new PositiveDouble(sortOptions.ColumnWidth > 0 ? sortOptions.ColumnWidth : (double)SingleColumnSorter.DefaultColumnWidth), nest.TargetBiteSize, resolvedToolMap);
                var localStart = start;
                // Each TablePass node that is a ConveyerFrame is sorted into an entity frame that
                // keeps its width and advance distance; any other node maps to null.
                output = outputFigurePass1.Transform(delegate (TablePass<Figure> node)
                {
                    var conveyorStartFrame = node as ConveyerFrame<Figure>;
                    var conveyorSortedFrames = conveyorStartFrame == null ? null : new ConveyerFrame<Entity>((IEnumerable<PatternGroupingList<Entity>>)conveyorSorter.Sort(node, localStart, tempToolMap), conveyorStartFrame.FrameWidth, conveyorStartFrame.AdvanceDistance, node.SortingOptions);

                    if (conveyorSortedFrames != null)
                    {
                        // The next frame starts at x = 0 and at the Y of the last sorted point, so
                        // only the vertical position carries over between conveyor frames.
                        localStart = new Point2d(0, conveyorSortedFrames.Leaves.GetLastPoint().Y);
                    }
                    return conveyorSortedFrames;
                });
                // A second pass over the sorted tree wraps every PatternElements leaf as a
                // PlottableEntityCollection bound to the tool map.
                output = output.Transform(delegate (PatternElements<Entity> node)
                {
                    return new PlottableEntityCollection(node.PatternInfo, node, tempToolMap);
                });
            }
            else
            {
                // The static path hands the plotter's frame length and width to the timeline
                // builder.
                result = GetStaticFigureTree(nest, orderedToolList, plotter.MountPoints, plotter.FrameLength, plotter.Width, resolvedToolMap, plotOptions, sortOptions, out outputFigurePass1);
                if (result.ResultCode != SortingResultCode.Success)
                {
                    return result;
                }


                // With no sorter from the timeline step and a column width of zero or less, no
                // sorter exists and the call fails with FrameLengthTooShort. For example,
                // ColumnWidth 0 and result.Sorter null give that error.
                Sorter sorter = result.Sorter ?? (sortOptions.ColumnWidth > 0.0
                    ? new NearestNeighborSingleColumnSorter(new PositiveDouble(sortOptions.ColumnWidth))
                    : (Sorter) null);

                if (sorter == null)
                {
                    return new SortingResult(SortingResultCode.FrameLengthTooShort, Resources.TableSizeError);
                }

                var localStart = start;
                output = outputFigurePass1.Transform(delegate (TablePass<Figure> node)
                {
                    // Each sorted pass keeps its source pass options and bounds.
                    var sortedFrames = new TablePass<Entity>((IEnumerable<PatternGroupingList<Entity>>)sorter.Sort(node, localStart, tempToolMap), sortOptions, node.TablePassOptions, node.Bounds);
                    // Only a ContinueOnComplete pass carries its end point into the next pass; any other
                    // pass makes the next one start from the origin.
                    localStart = node.TablePassOptions == PassOptions.ContinueOnComplete ? sortedFrames.Leaves.GetLastPoint() : new Point2d(0, 0);
                    return sortedFrames;
                });
                output = output.Transform(delegate (PatternElements<Entity> node)
                {
                    return new PlottableEntityCollection(node.PatternInfo, node, tempToolMap);
                });
            }

            // The returned result is the one from the figure-tree step, so any sorter it carried
            // is passed back to the caller.
            return result;
        }

        /// <summary>
        /// keepOutArea is the plotter frame length and caps the width of each conveyor frame. All
        /// ordered tools must fit on the plotter's mount points at once, or the call fails with
        /// IncompatibleTools.
        /// </summary>
        private static SortingResult GetConveyorFigureTree(ToolCollection desiredToolPriority, Nest nest, QuanerenRectangularPlotter plotter, ToolMap toolMap, PlotOptions plotOptions, SortingOptions sortOptions, out IProcessTreeRoot<Figure> output)
        {
            output = null;

            var keepOutArea = (double)plotter.FrameLength;

            var mountPointsContainer = new MountPointsContainer(plotter.MountPoints);
            if (!mountPointsContainer.MountTools(desiredToolPriority))
            {
                return new SortingResult(SortingResultCode.IncompatibleTools, Resources.TooManyConveyorMountPointsSortingResult);
            }

            var perimeterPathOptions = new PerimeterPathOptions(plotOptions.InternalNotchExecutionStyle == ExecutionStyle.Inline, false);
            // One perimeter result per nest copy, later trimmed to entities whose layer is a key
            // of the tool map.
            var perimeterResults = nest.Copies.Select(x => x.GetPlotPerimeterResult(perimeterPathOptions)).ToList();
            var perimeterResultsFiltered = new List<PlotPerimeterResult>();

            var perimeterResultsCount = perimeterResults.Count;
            for (var index = 0; index < perimeterResultsCount; index++)
            {
                var perimeterResult = perimeterResults[index];
                var filteredInternals = perimeterResult.Internals.Where(internalEntity => toolMap.Keys.Contains(internalEntity.Layer));
                var filteredPerimeterEntries = perimeterResult.Perimeter.Where(perimeterEntry => toolMap.Keys.Contains(perimeterEntry.Layer));
                perimeterResultsFiltered.Add(new PlotPerimeterResult(perimeterResult.PatternInfo, filteredPerimeterEntries.ToList().AsReadOnly(), filteredInternals.ToList().AsReadOnly()));
            }

            // Material-edge removal runs only when the option is set and at least one copy exists.
            if (perimeterResultsFiltered.Any() && sortOptions.OmitLinesOnMaterialEdge)
                perimeterResultsFiltered = MaterialEdgeFilter.RemoveEntitiesOnMaterialEdge(nest, sortOptions, perimeterResultsFiltered);

            var figures = perimeterResultsFiltered.Select(perimeterResult => Figure.BuildInternalsAndPerimeter(perimeterResult.PatternInfo, new EntityCollection(perimeterResult.Internals), new EntityCollection(perimeterResult.Perimeter), sortOptions, toolMap)).ToList();

            // At least 0.5 of frame length is required, because 0.5 is subtracted at the next
            // step; with frame length 10, figures are broken into groups using 9.5.
            if (figures.Count > 0 && keepOutArea <= 0.5)
            {
                return new SortingResult(SortingResultCode.FrameLengthTooShort, Resources.TableLengthIsTooShort);
            }

            var frames = new List<Figure>();
            foreach (var figure in figures)
            {
                var frameGroups = Figure.BreakPatternFigureIntoConveyerFigureGroups(figure, nest.TargetBiteSize, new PositiveDouble(keepOutArea - 0.5));
                frames.AddRange(frameGroups);
            }

            // Each pass of the loop builds one conveyor frame and removes the figures placed in
            // it.
            var stagedFrames = new Stack<Figure>();
            var conveyorFrames = new List<ConveyerFrame<Figure>>();
            while (frames.Any())
            {
                var cleanFigures = new List<PatternElements<Figure>>();

                // advanceDistance starts at the full nested length and shrinks to the leftmost min
                // X among figures that are left for later frames.
                var advanceDistance = nest.GetNestedLength();
                var frameWidth = 0.0;
                foreach (var currentFigure in frames)
                {
                    var bounds = currentFigure.GetBounds();

                    // Any group wider than the frame length makes the whole call fail with
                    // InternalError.
                    if (bounds.Width > keepOutArea)
                    {
                        return new SortingResult(SortingResultCode.InternalError, Resources.InternalSortingError);
                    }

                    // A figure goes into the current frame when its left edge is before the target
                    // bite size and its bounds pass IsLeftOf(keepOutArea). The frame's width is
                    // the largest right edge among those figures.
                    if (bounds.Min.X < (double)nest.TargetBiteSize && bounds.IsLeftOf(keepOutArea))
                    {
                        frameWidth = Math.Max(bounds.Max.X, frameWidth);
                        stagedFrames.Push(currentFigure);
                        cleanFigures.Add(new FigureCollection(currentFigure.PatternInfo, new[] { currentFigure }));
                    }
                    else
                        advanceDistance = Math.Min(bounds.Min.X, advanceDistance);
                }

                // Placed figures are removed only after the foreach has finished, because removing
                // them from the list while it is being enumerated would throw.
                while (stagedFrames.Any())
                {
                    frames.Remove(stagedFrames.Pop());
                }

                // Remaining figures are shifted left by the advance. For example, leftover min X
                // values of 12 and 15 become 0 and 3, so the next frame's figures start at the
                // origin again.
                var correctionTransform = new Quaneren.Core.Position(new Point2d(-advanceDistance, 0), 0);
                foreach (var currentFigure in frames)
                {
                    currentFigure.Transform(correctionTransform);
                }

                var continuityFlag = new List<PatternGroupingList<Figure>>
                {
                    new PatternGroupingList<Figure>(cleanFigures, sortOptions)
                };



                var distInFrame = 0.0;
                // A non-final frame conveys by advanceDistance. The final frame conveys by
                // frameWidth plus the material edge spacing, for example 40 + 0.25 = 40.25, or by
                // 0 when DoNotConveyLastFrame is set.
                if (frames.Count == 0)
                {
                    //we are on the last frame, if requested, don't convey the last conveyor frame
                    if (plotOptions.DoNotConveyLastFrame)
                        distInFrame = 0.0;//we plan on cutting along the bite, so just use 0, don't convey
                    else
                        distInFrame = (frameWidth + nest.Material.EdgeSpacing);
                }
                else
                    distInFrame = advanceDistance;



                // Width and distance are wrapped as NonnegativeDouble values with a 1e-05
                // argument.
                conveyorFrames.Add(new ConveyerFrame<Figure>(continuityFlag, new NonnegativeDouble(frameWidth, 1e-05), new NonnegativeDouble(distInFrame, 1e-05), sortOptions));
            }

            output = new ConveyerFrames<Figure>(conveyorFrames, sortOptions);

            // Horizontal/vertical sorting or common-line removal makes the result carry a
            // ConveyerHorizontalVerticalSorter, which GetSortedTree then uses in place of its
            // default.
            if (sortOptions.HorizontalVerticalSortingEnabled || sortOptions.RemoveCommonLines)
            {
                return new SortingResult(new ConveyerHorizontalVerticalSorter(toolMap));
            }

            // A plain success carries no sorter, so GetSortedTree falls back to its
            // nearest-neighbour conveyor sorter.
            return SortingResult.Success;
        }

        /// <summary>
        /// TimelineManager decides the frames from the mount points and table size; on failure its
        /// result is returned with output left null.
        /// </summary>
        private static SortingResult GetStaticFigureTree(Nest nest, ToolCollection desiredToolPriority, IList<MountPoint> mountPoints, PositiveDouble frameLength, PositiveDouble frameWidth, ToolMap toolMap, PlotOptions plotOptions, SortingOptions sortingOptions, out IProcessTreeRoot<Figure> output)
        {
            output = null;
            var result = TimelineManager.GetTimeline(nest, desiredToolPriority, sortingOptions, mountPoints, frameLength, frameWidth, toolMap, plotOptions, out var frames);
            if (result.ResultCode != SortingResultCode.Success)
            {
                return result;
            }

            output = GetStaticTree(frames, toolMap);
            return result;
        }

        /// <summary>
        /// Each timeline frame becomes a FrameListItem holding its table passes, bounds and start
        /// point. A single frame is returned by itself; several are wrapped in a FrameList that
        /// uses the first frame's sorting options, so at least one frame is expected.
        /// </summary>
        private static IProcessTreeRoot<Figure> GetStaticTree(TimelineFrames frames, ToolMap toolMap)
        {
            var figures = new List<FrameListItem<Figure>>();

            foreach (FrameContainer frame in frames)
            {
                figures.Add(new FrameListItem<Figure>(GetTablePasses(frame, toolMap), frame.SortingOptions, frame.NestBounds, frame.StartPoint));
            }

            if (figures.Count == 1)
            {
                return figures[0];
            }

            return new FrameList<Figure>(figures, figures[0].SortingOptions);
        }

        /// <summary>
        /// The frame timeline is split into groups at PassBreak items. Each group becomes one table
        /// pass, built from all of the frame's plottable copies but restricted to the tools in that
        /// group.
        /// </summary>
        private static TablePasses<Figure> GetTablePasses(FrameContainer frameTimeline, ToolMap toolMap)
        {
            var passFamilies = new List<TablePass<Figure>>();
            foreach (var passTimeline in frameTimeline.GetProcessGroups<PassBreak>().Cast<FrameContainer>())
            {
                var timeline = ExtractPassData(passTimeline, out var parsingDirective, out var passOptions);
                var table = GetTablePass(frameTimeline.WithTimeline(timeline), parsingDirective, passOptions, frameTimeline.PlotableItems, toolMap);
                passFamilies.Add(table);
            }

            return new TablePasses<Figure>(passFamilies, frameTimeline.SortingOptions);
        }

        private static Timeline ExtractPassData(FrameContainer timelineContainer, out ParsingDirective parsingDirective, out PassOptions passOptions)
        {
            // Only the group's last item is checked. A group that doesn't end in a PassBreak
            // defaults to InternalsOnly and PauseOnComplete.
            var passBreak = timelineContainer.Contents.Last() as PassBreak;
            parsingDirective = passBreak?.ParsingDirective ?? ParsingDirective.InternalsOnly;
            passOptions = passBreak?.PassOptions ?? PassOptions.PauseOnComplete;

            // The contents are cast to Timeline, and only its tools are copied into a new
            // Timeline.
            return new Timeline(((Timeline)timelineContainer.Contents).Tools);
        }

        /// <summary>
        /// Every copy is filtered against the pass's tools, and only copies with matching entities
        /// produce a figure. All figures of the pass go into a single grouping list.
        /// </summary>
        private static TablePass<Figure> GetTablePass(FrameContainer toolsInPass, ParsingDirective parsingDirective, PassOptions passOptions, IEnumerable<PlotPerimeterResult> frameCopies, ToolMap toolMap)
        {
            var concreteFigures = new List<PatternElements<Figure>>();
            foreach (var pseudoCopy in frameCopies)
            {
                // The Select calls are deferred, so clones are made only in branches that
                // enumerate them; for example, InternalsOnly never clones the perimeter.
                var internals = pseudoCopy.Internals.Select(entity => entity.Clone());
                var perimeter = pseudoCopy.Perimeter.Select(entity => entity.Clone());
                var tools = ((Timeline)toolsInPass.Contents).Tools.ToList();

                switch (parsingDirective)
                {
                    // Perimeter entities are ignored in this pass, and copies with no internals
                    // left for these tools add nothing.
                    case ParsingDirective.InternalsOnly:
                        {
                            var strippedInternals = new EntityCollection(internals.ToList().GetEntitiesByTools(tools, toolMap));
                            if (strippedInternals.Count > 0)
                            {
                                concreteFigures.Add(new FigureCollection(pseudoCopy.PatternInfo, Figure.BuildInternals(pseudoCopy.PatternInfo, strippedInternals, toolsInPass.SortingOptions, toolMap).Internals));
                            }

                            break;
                        }

                    // A copy contributes a combined figure when either its internals or its
                    // perimeter still has entities for the pass's tools.
                    case ParsingDirective.InternalsAndPerimeter:
                        {
                            var ninternals = internals.ToList();
                            var nperimeter = perimeter.ToList();
                            var strippedInternals = new EntityCollection(ninternals.GetEntitiesByTools(tools, toolMap));
                            var strippedPerimeter = new EntityCollection(nperimeter.GetEntitiesByTools(tools, toolMap));
                            if (strippedInternals.Count > 0 || strippedPerimeter.Count > 0)
                            {
                                concreteFigures.Add(new FigureCollection(pseudoCopy.PatternInfo, new[] { Figure.BuildInternalsAndPerimeter(pseudoCopy.PatternInfo, strippedInternals, strippedPerimeter, toolsInPass.SortingOptions, toolMap) }));
                            }

                            break;
                        }
                    case ParsingDirective.PerimeterOnly:
                    case ParsingDirective.PartialPerimeter:
                        {
                            var strippedPerimeter = new EntityCollection(perimeter.ToList().GetEntitiesByTools(tools, toolMap));
                            if (strippedPerimeter.Count > 0)
                            {
                                // Only PerimeterOnly passes true to BuildPerimeter; the
                                // two externals-only directives otherwise produce the same
                                // figures.
                                concreteFigures.Add(new FigureCollection(pseudoCopy.PatternInfo, new[] { Figure.BuildPerimeter(pseudoCopy.PatternInfo, strippedPerimeter, toolsInPass.SortingOptions, parsingDirective == ParsingDirective.PerimeterOnly) }));
                            }

                            break;
                        }
                    default:
                        {
                            // A directive value outside the four handled cases throws instead of
                            // returning a SortingResult.
                            throw new ArgumentOutOfRangeException(nameof(parsingDirective), parsingDirective, null);
                        }
                }
            }

            // The pass keeps the options read from its PassBreak, which GetSortedTree later checks
            // for ContinueOnComplete.
            return new TablePass<Figure>(new List<PatternGroupingList<Figure>> { new PatternGroupingList<Figure>(concreteFigures, toolsInPass.SortingOptions) }, toolsInPass.SortingOptions, passOptions, toolsInPass.NestBounds);
        }
    }
}
