using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Core.Plotting.Sorting.Extensions;
using Quaneren.Core.Plotting.Sorting.Sorters;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.Properties;
using Quaneren.Plotting.Sorting.Extensions;

namespace Quaneren.Plotting.Sorting
{
    /// <summary>
    /// Static helpers that turn a nest into per-frame plotting timelines: which tools each frame
    /// needs, in what order they are mounted, and where pass breaks fall.
    /// </summary>
    public static class TimelineManager
    {
        /// <summary>
        /// Gets a tool that is for marking out of a list of tools. If it does not find
        /// a marking tool it returns null.
        /// </summary>
        /// <param name="tools">Tools to select the (first) marking tool from.</param>
        /// <returns>First marking tool, of any type; null if the list does not contain a marking tool.</returns>
        public static Tool GetMarkTool(IReadOnlyCollection<Tool> tools)
        {
            // Go through the available tools twice.  Note that single-pickup marking has been deprecated, but I'm keeping it compatible with older logic just in case.
            // First check to see if there is a pre-mark tool.  This will be the most conservative marking tool in terms of energy.
            return tools.FirstOrDefault(t => t.ProcessType == ProcessType.Mark)
                // Next fall back to any and all single-pickup marking.
                ?? tools.FirstOrDefault(t => t.ProcessType == ProcessType.Inkjet)
                // Finally fall back on bulk marking.
                ?? tools.FirstOrDefault(t => t.ProcessType == ProcessType.Print);
        }

        /// <summary>
        /// Gets a tool that is for marking out of a ToolMap of tools.
        /// </summary>
        /// <param name="toolMap">ToolMap to select the (first) marking tool from.</param>
        /// <returns>First marking tool, of any type; null if the ToolMap does not contain a mark tool.</returns>
        public static Tool GetMarkTool(this ToolMap toolMap)
        {
            // The map can give the same tool to several layers, so duplicates are dropped before
            // the priority lookup. The Mark, then Inkjet, then Print order still
            // decides which tool is returned.
            return GetMarkTool(toolMap.Values.Distinct().ToList());
        }

        /// <summary>
        /// Sees if an enumerable of Tools has a tool that is used for marking.
        /// </summary>
        /// <param name="tools">Tools to analyze for a marking tool.</param>
        /// <returns>True if the list contains a marking tool; false if it does not.</returns>
        public static bool HasMarkTool(this IReadOnlyCollection<Tool> tools)
        {
            // Any marking process type counts here, not only the three kinds GetMarkTool looks
            // for, so this can be true while GetMarkTool still returns null.
            return tools.FirstOrDefault(t => t.ProcessType.IsMarkingProcess()) != null;
        }

        /// <summary>
        /// True only when framing is on, the frame is not the last one, and the list has no marking
        /// tool yet. Those frames get an align line drawn with the mark tool, so that tool has to
        /// be in their tool lists.
        /// </summary>
        private static bool WeNeedToAddMarkTool(bool framing, List<Tool> tools, int currentIndex, int lastIndex)
        {
            //If the path is falls outside of spatial frames, we want to be sure that when we are at the end-ish of for
            //us to split the path, that we mark it.

            // We also only need to add it if it doesn't have a mark tool already.
            if (!framing || currentIndex >= lastIndex)
            {
                // Without framing there is only one frame. The last frame gets no align line, so
                // nothing has to be marked there.
                return false;
            }

            return !HasMarkTool(tools);
        }

        /// <summary>
        /// Creates a plotting timeline based of a list of copies and a list of mounts.  The response is saved to
        /// the provided references.
        /// </summary>
        /// <param name="nest"></param>
        /// <param name="desiredToolPriority"></param>
        /// <param name="sortingOptions">Options for parsing the timeline such as sort order for and number of mounted tools.</param>
        /// <param name="mountPoints"></param>
        /// <param name="frameLength"></param>
        /// <param name="toolMap"></param>
        /// <param name="plotOptions">Notch plot options to use.</param>
        /// <param name="frames">The resulting frames.</param>
        /// <returns>The result of the sorting; a failure result if patterns are nested outside the machine limits.</returns>
        /// <exception cref="ArgumentNullException">A mark tool is needed but none is available.</exception>
        public static SortingResult GetTimeline(Nest nest,
                                                ToolCollection desiredToolPriority,
                                                SortingOptions sortingOptions,
                                                IList<MountPoint> mountPoints,
                                                PositiveDouble frameLength,
                                                PositiveDouble frameWidth,
                                                ToolMap toolMap,
                                                PlotOptions plotOptions,
                                                out TimelineFrames frames)
        {
            // Frames are appended in left-to-right order. On a failure return, the caller still
            // gets an empty or partly filled collection.
            frames = new TimelineFrames();

            // Only Max.X decides the frame count below. Min.Y is used as the bottom edge of every
            // frame window.
            RectangularBounds nestPerimeterBounds = nest.GetBounds();

            List<PlotPerimeterResult> currentPath;

            bool framing = false;
            // The 0.020 allowance keeps a nest that is only slightly wider than one frame from
            // counting as two. For example, with frameLength 60 and Max.X 60.01, the result is
            // ceil(60.01 / 60.02) = 1.
            int horzCount = (int)Math.Ceiling(nestPerimeterBounds.Max.X / ((double)frameLength + 0.020));

            // More than one frame means the nest is wider than the machine. That is only allowed
            // when framing is on; otherwise the method returns a failure.
            if (horzCount > 1)
            {
                if (sortingOptions.EnableFraming)
                {
                    framing = true;
                    // With framing on, the count is recomputed from FrameSize, which can differ
                    // from the machine length. For example, Max.X 150 with FrameSize 60 gives 3
                    // frames.
                    horzCount = (int)Math.Ceiling(nestPerimeterBounds.Max.X / sortingOptions.FrameSize);
                }
                else
                {
                    // I believe that this is for the case where we are nesting out of bounds.  The driver likely shouldn't be doing this.
                    RectangularBounds frameBounds = new RectangularBounds(new Point2d(0, nestPerimeterBounds.Min.Y), new Point2d(frameLength, frameWidth));

                    // The failure message reports how many copies lie outside the machine window
                    // or rise above its top edge.
                    int numInvalidCopies = nest.Copies.Count(copy => !(frameBounds.Contains(copy.GetBounds()) && frameBounds.Max.Y >= copy.GetBounds().Max.Y));
                    return new SortingResult(SortingResultCode.PatternsNestedOutOfBounds, null,
                                             string.Format(Resources.PatternsHaveBeenNestedOutsideMachineLimitsError, numInvalidCopies));
                }
            }

            // If this option is selected or if the common lines are removed the entities need to be moved around during
            // a later section of the algorithm
            bool specialSorting = sortingOptions.HorizontalVerticalSortingEnabled || sortingOptions.RemoveCommonLines;

            // All copies become perimeter results once, up front. With framing, this set is
            // consumed and refilled with translated remainders, one frame at a time.
            HashSet<PlotPerimeterResult> workingList = new HashSet<PlotPerimeterResult>(nest.Copies.Select(
                copy => copy.GetPlotPerimeterResult(new PerimeterPathOptions(plotOptions.InternalNotchExecutionStyle == ExecutionStyle.Inline, true))));

            // Each pass of this loop produces at most one frame; a pass whose path ends up empty
            // adds none.
            for (int i = 0; i < horzCount; i++)
            {
                RectangularBounds cutLine;
                // If framing is enabled, get all entities for the path which are in the current frame, but don't split
                // the entities so they will stay connected for other sorting
                if (framing)
                {
                    // The window always starts at X 0 because later-frame content was shifted left
                    // at the end of the previous pass. It is at least as tall as both the machine
                    // width and the nest width.
                    cutLine = new RectangularBounds(new Point2d(0, nestPerimeterBounds.Min.Y),
                                               new Point2d(sortingOptions.FrameSize,
                                                           Math.Max((double)frameWidth, nest.Width)));
                    // The 0.020 margin matches the allowance used in the frame count, so content
                    // that only touches the frame edge stays in this frame and is not split.
                    RectangularBounds cutLineWithRadius = cutLine.Inflate(new Point2d(0.020, 0.020));
                    currentPath = new List<PlotPerimeterResult>();
                    HashSet<PlotPerimeterResult> toNextCutLine = new HashSet<PlotPerimeterResult>();
                    HashSet<PlotPerimeterResult> anotherList = new HashSet<PlotPerimeterResult>();

                    foreach (PlotPerimeterResult perimeter in workingList)
                    {
                        // In the case of special sorting, ignore the non-interactive content, like start/end points/lines
                        // and notch and single spot marking and other things.  Including the excluded entities was causing
                        // the frames to appear as different sizes for V/H sorting only.
                        RectangleBuilder performanceBuilder = new RectangleBuilder(perimeter.Bounds);
                        // Only internals on mapped layers are added to the test bounds. Notch and
                        // single-point marking are left out, as the comment above explains.
                        performanceBuilder.Include(perimeter.Internals.Where(e => toolMap.ContainsKey(e.Layer) && toolMap[e.Layer].ProcessType != ProcessType.Notch));
                        RectangularBounds toTest = performanceBuilder.GetBounds();
                        // Copies that lie fully inside the window go to this frame whole and are
                        // never split.
                        if (cutLineWithRadius.Contains(toTest))
                        {
                            anotherList.Add(perimeter);
                            currentPath.Add(perimeter);
                            continue;
                        }

                        // The copy crosses the right edge of the window. It is split at the exact
                        // frame edge, not at the widened edge.
                        if (toTest.Min.X < cutLineWithRadius.Max.X && toTest.Max.X > cutLineWithRadius.Max.X)
                        {
                            // The splitter reaches 0.020 past the copy's top and bottom so the cut
                            // runs all the way through the copy.
                            Line2d splitter = new Line2d(new Point2d(cutLine.Max.X, toTest.Min.Y - 0.020), new Point2d(cutLine.Max.X, toTest.Max.Y + 0.020));

                            LineEntity splitterLine = new LineEntity(Layer.DefaultLayer,
                                null,
                                splitter,
                                Seam.EmptySeam,
                                DynamicEntityCollection.EmptyCollection);

                            // The perimeter is removed from the working set even if the split
                            // fails. In that case, it appears in no frame at all.
                            anotherList.Add(perimeter);
                            List<PlotPerimeterResult> result = perimeter.Split(splitterLine);

                            if (result == null || result.Count != 2)
                            {
                                continue;
                            }

                            // Index 0 is kept as the part inside this frame and index 1 as the
                            // part that carries over to the next frame.
                            currentPath.Add(result[0]);
                            toNextCutLine.Add(result[1]);
                            continue;
                        }

                        // Only content entirely to the right of the window reaches this point, and
                        // it stays in the working set for later frames. On the last frame, such
                        // content would never be plotted, so this stops here when a debugger is
                        // attached.
                        if (i == horzCount - 1)
                        {
                            Debugger.Break();
                        }
                    }

                    // Remove those paths and entities from the working list
                    workingList.ExceptWith(anotherList);
                    // Anything left in the bounds belongs on the next frame
                    workingList.UnionWith(toNextCutLine);
                    // Remaining content is shifted left by the frame width minus 0.001. For
                    // example, with FrameSize 60, a point at X 70 moves to X 10.001, so the next
                    // window can start at 0 again.
                    foreach (PlotPerimeterResult perimeter in workingList)
                    {
                        perimeter.Translate(new Point2d(-cutLine.Max.X + 0.001, 0));
                    }
                }
                else
                {
                    // Without framing, the loop runs exactly once, and all copies go to that
                    // single frame.
                    currentPath = new List<PlotPerimeterResult>(workingList);
                    workingList.Clear();
                    cutLine = new RectangularBounds(new Point2d(0, nestPerimeterBounds.Min.Y),
                                               new Point2d(frameLength, frameWidth));
                }

                if (currentPath.Any() && sortingOptions.OmitLinesOnMaterialEdge)
                {
                    // This filter runs only on non-empty paths. It can empty the path, and then
                    // this frame is skipped.
                    currentPath = MaterialEdgeFilter.RemoveEntitiesOnMaterialEdge(nest, sortingOptions, currentPath);
                }


                if (currentPath.Any())
                {
                    // This gathers every tool that any mapped entity in the frame uses. After
                    // ordering, this list is the priority list that all the sublists below are
                    // ordered by.
                    List<Tool> perimeterToolsList = new List<Tool>(currentPath.SelectMany(
                        perimeterResult => perimeterResult.AllEntities.Select(
                            entity => new
                            {
                                perimeterResult,
                                entity
                            }))
                                                                   .Where(c => toolMap.Keys.Contains(c.entity.Layer))
                                                                   .Select(c => c.entity).GetReferencedTools(toolMap));

                    //The else below will mess up the ordering of our tool lists, the mark tool is on the Entity.Internals
                    //list, not the Entity.Perimeter list.  So lets just add the tool on the end of the perimeterToolsList
                    //so that it shows up later?
                    if (WeNeedToAddMarkTool(framing, perimeterToolsList, i, horzCount - 1))
                    {
                        // The align line added later for this frame needs a mark tool, so a
                        // missing one fails here, before any timeline is built.
                        Tool tool = GetMarkTool(toolMap);
                        if (tool == null)
                        {
                            throw new ArgumentNullException("allReferencedTools", Resources.NoMarkToolsAvailable);
                        }

                        perimeterToolsList.Add(tool);
                    }

                    // The frame's tools are filtered and ordered by the caller's priority. Any
                    // tool not found in desiredToolPriority is dropped here.
                    perimeterToolsList = OrderedToolList(desiredToolPriority, perimeterToolsList);

                    List<Tool> perimetersOnlyToolsList = new List<Tool>(currentPath.SelectMany(
                        perimeterResult => perimeterResult.Perimeter.Select(
                            markEntity => new
                            {
                                perimeterResult,
                                markEntity
                            }))
                                                                                    .Where(c => toolMap.Keys.Contains(c.markEntity.Layer))
                                                                                    .Select(c => c.markEntity)
                                                                                    .GetReferencedTools(toolMap));

                    // Each sublist is ordered by perimeterToolsList, not by the original priority.
                    // A tool that was dropped above is therefore dropped from every sublist too.
                    perimetersOnlyToolsList = OrderedToolList(perimeterToolsList, perimetersOnlyToolsList);

                    List<Tool> internalToolsList = new List<Tool>(currentPath.SelectMany(
                        perimeterResult => perimeterResult.Internals.Select(
                            markEntity => new
                            {
                                perimeterResult,
                                markEntity
                            }))
                                                                                .Where(c => toolMap.Keys.Contains(c.markEntity.Layer)
                                                                                            && toolMap[c.markEntity.Layer].ProcessType.IsMarkingProcess())
                                                                                .Select(c => c.markEntity)
                                                                                .GetReferencedTools(toolMap));

                    if (WeNeedToAddMarkTool(framing, internalToolsList, i, horzCount - 1))
                    {
                        Tool tool = GetMarkTool(toolMap);
                        if (tool == null)
                        {
                            throw new ArgumentNullException("allReferencedTools", Resources.NoMarkToolsAvailable);
                        }

                        internalToolsList.Add(tool);
                    }

                    // Any mark tool added here must also be in perimeterToolsList, or this
                    // ordering removes it again.
                    internalToolsList = OrderedToolList(perimeterToolsList, internalToolsList);

                    //Get the non mark tools in internals.
                    List<Tool> internalToolsNonMarkList = new List<Tool>(currentPath.SelectMany(
                        perimeterResult => perimeterResult.Internals.Select(
                            internalEntity => new
                            {
                                perimeterResult,
                                internalEntity
                            }))
                                                                                .Where(c => toolMap.Keys.Contains(c.internalEntity.Layer)
                                                                                            && !toolMap[c.internalEntity.Layer].ProcessType.IsMarkingProcess())
                                                                                .Select(c => c.internalEntity)
                                                                                .GetReferencedTools(toolMap));

                    // Only cutting tools used on internals go in this list. It is passed to
                    // GetPlotterBreaks as its internalToolsList argument, and the mark list is
                    // passed as its markToolsList argument.
                    internalToolsNonMarkList = OrderedToolList(perimeterToolsList, internalToolsNonMarkList);

                    SortingResult plotTimelineResult = GetPlotterBreaks(perimeterToolsList, mountPoints,
                                                                  toolMap, perimetersOnlyToolsList,
                                                                  internalToolsNonMarkList, internalToolsList,
                                                                  sortingOptions, plotOptions, specialSorting, out List<ProcessListItem> timeline);

                    // The first failing frame stops the whole timeline. Frames added before it
                    // stay in the output.
                    if (plotTimelineResult.ResultCode != SortingResultCode.Success)
                    {
                        return plotTimelineResult;
                    }

                    // Special sorting ignores copy structure. Entities from all copies in this
                    // frame are regrouped into synthetic perimeter results that have only
                    // internals.
                    if (specialSorting)
                    {
                        //Split up the paths into groups of lines, split lines and points
                        HorizontalVerticalEntityCollections processHorizontalVertical = EntityCollections.ProcessHorizontalVertical(currentPath, sortingOptions.HorizontalVerticalTolerence);
                        List<Entity> discrete = new List<Entity>(processHorizontalVertical.DiscreteEntities);
                        List<Entity> continuous = new List<Entity>(processHorizontalVertical.ContinuousEntities);
                        List<LineEntity> otherLines = new List<LineEntity>(processHorizontalVertical.NonAxialLines);
                        List<LineEntity> horz = new List<LineEntity>(processHorizontalVertical.HorizontalLines);
                        List<LineEntity> vert = new List<LineEntity>(processHorizontalVertical.VerticalLines);

                        //If enabled remove the common lines from the list
                        if (sortingOptions.RemoveCommonLines)
                        {
                            // Merging shared edges runs on each axis group separately. Lines are
                            // merged only with other lines of the same orientation.
                            horz = horz.CombineHorizontalLines(sortingOptions.CommonLineTolerence);
                            vert = vert.CombineVerticalLines(sortingOptions.CommonLineTolerence);
                            otherLines = otherLines.CombineCommonLines(sortingOptions.CommonLineTolerence);
                        }

                        //Add the preexisting other lines to the new continuous entities
                        continuous.AddRange(otherLines);

                        //Clear the list add the options based on the ui order
                        currentPath.Clear();
                        // The groups are added in the order the user set. A group that is not
                        // listed there is left out of the frame entirely.
                        if (sortingOptions.HorizontalVerticalSortingEnabled)
                        {
                            PlotPerimeterResult discreteList = new PlotPerimeterResult(new PlotPatternInfo("Discrete Entities", true),
                                                                                       new List<ContinuousEntity>().AsReadOnly(),
                                                                                       discrete.AsReadOnly());

                            PlotPerimeterResult continuousList = new PlotPerimeterResult(new PlotPatternInfo("Non-Axial Entities", true),
                                                                                         new List<ContinuousEntity>().AsReadOnly(),
                                                                                         continuous.AsReadOnly());

                            PlotPerimeterResult horzList = new PlotPerimeterResult(new PlotPatternInfo("Horizontal Lines", true),
                                                                                   new List<ContinuousEntity>().AsReadOnly(),
                                                                                   new List<Entity>(horz).AsReadOnly());

                            PlotPerimeterResult vertList = new PlotPerimeterResult(new PlotPatternInfo("Vertical Lines", true),
                                                                                   new List<ContinuousEntity>().AsReadOnly(),
                                                                                   new List<Entity>(vert).AsReadOnly());

                            foreach (HorizontalVerticalSortingOrder item in sortingOptions.HorizontalVerticalSortOrdering)
                            {
                                switch (item)
                                {
                                    case HorizontalVerticalSortingOrder.Discrete:
                                        currentPath.Add(discreteList);
                                        break;
                                    case HorizontalVerticalSortingOrder.Other:
                                        currentPath.Add(continuousList);
                                        break;
                                    case HorizontalVerticalSortingOrder.Horizontal:
                                        currentPath.Add(horzList);
                                        break;
                                    case HorizontalVerticalSortingOrder.Vertical:
                                        currentPath.Add(vertList);
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }
                            }
                        }
                        else
                        {
                            // With only common-line removal on, everything goes into a single
                            // group and no group order is applied.
                            continuous.AddRange(discrete);
                            continuous.AddRange(horz);
                            continuous.AddRange(vert);
                            currentPath.Add(new PlotPerimeterResult(new PlotPatternInfo("Common Lines Removed-No sorting groups", true),
                                                                    new List<ContinuousEntity>().AsReadOnly(),
                                                                    continuous.AsReadOnly()));
                        }
                    }

                    //Add an align line if we are framing and we arent at the end
                    if (framing && i < horzCount - 1)
                    {
                        Tool markTool = GetMarkTool(toolMap);
                        if (markTool == null)
                        {
                            throw new ArgumentNullException(nameof(markTool), Resources.NoMarkToolsAvailable);
                        }

                        List<Entity> entities = new List<Entity> { new AlignLineEntity(toolMap.GetLayer(markTool), new Point2d(cutLine.Max.X, sortingOptions.AlignLineLength), new Point2d(cutLine.Max.X, 0.0)) };
                        currentPath.Add(new PlotPerimeterResult(PlotPatternInfo.AlignLinePatternInfo, new List<ContinuousEntity>().AsReadOnly(), entities.AsReadOnly()));
                    }

                    // Plotter space always starts at the origin, sized to the frame's content
                    // bounds.
                    RectangularBounds horzBounds = currentPath.GetBounds();
                    RectangularBounds plotterSpaceBounds = new RectangularBounds(new List<Point2d>() { Point2d.Zero, new Point2d(horzBounds.Width, horzBounds.Height) });
                    frames.Add(new FrameContainer(new Timeline(timeline), currentPath, plotterSpaceBounds, sortingOptions, Point2d.Zero));
                }
            }

            // A HorizontalVerticalSorter is handed back only when entities were regrouped, so the
            // caller can sort inside those groups.
            return !specialSorting ? new SortingResult(SortingResultCode.Success, null, "", null) : new SortingResult(SortingResultCode.Success, null, "", new HorizontalVerticalSorter());
        }

        /// <summary>
        /// This method create an ordered list based on the order in the tool priority list
        /// </summary>
        /// <param name="desiredToolPriority">Order the mounts by this</param>
        /// <param name="listToOrder">Use this to order</param>
        /// <returns></returns>
        public static List<Tool> OrderedToolList(List<Tool> desiredToolPriority, List<Tool> listToOrder)
        {
            // The output follows the order of desiredToolPriority. Tools not found there are
            // dropped, and duplicates in listToOrder collapse to one.
            List<Tool> orderedToolList = new List<Tool>();
            listToOrder = new List<Tool>(listToOrder.Distinct());
            foreach (Tool tool in desiredToolPriority)
            {
                // Equality uses TimelineToolComparer. The instance from the priority list is
                // added, not the one from listToOrder.
                if (listToOrder.FirstOrDefault(t => TimelineToolComparer.IsEqual(t, tool)) != null)
                {
                    orderedToolList.Add(tool);
                }
            }

            return orderedToolList;
        }
        /// <summary>
        /// Look at the appropriate timeline space and create the most optimal path for the cutter to move through
        /// </summary>
        /// <param name="desiredToolPriority">The desired priority of tools going down the cycle</param>
        /// <param name="mountPoints"></param>
        /// <param name="toolMap"></param>
        /// <param name="perimeterToolsList">List of entities attached to the perimeter of a copy</param>
        /// <param name="internalToolsList">Unordered list of entities on the copy internals</param>
        /// <param name="markToolsList">Unordered list of marking tools</param>
        /// <param name="sortingOptions">Options for parsing the timeline such as sort order for and number of mounted tools.</param>
        /// <param name="isSpecialSorting"></param>
        /// <param name="result"></param>
        public static SortingResult GetPlotterBreaks(
            List<Tool> desiredToolPriority,  
            IList<MountPoint> mountPoints, 
            ToolMap toolMap, 
            List<Tool> perimeterToolsList, 
            List<Tool> internalToolsList, 
            List<Tool> markToolsList, 
            SortingOptions sortingOptions,
            PlotOptions plotOptions,
            bool isSpecialSorting,
            out List<ProcessListItem> result)
        {
            // Turns tool lists into a timeline: tool items grouped into mounts, with a PassBreak
            // whenever the mount points run out. Note that the parameter names do not line up with
            // the arguments: GetTimeline passes cutting internals as internalToolsList and mark
            // tools as markToolsList. This method may change the lists it receives.
            MountPointsContainer mountpoints = new MountPointsContainer(mountPoints);
            result = new List<ProcessListItem>();
            //This is our stack of tools used for mounting on the cutter in a distribution style timeline
            List<Tool> parsingList = new List<Tool>();
            // The list is reversed into a stack so that Pop returns tools in list order.
            Stack<Tool> listOfTools = new Stack<Tool>(markToolsList.Reverse<Tool>());
            Stack<Tool> retryList = new Stack<Tool>();
            List<ProcessListItem> pattern = new List<ProcessListItem>();
            ParsingDirective parsingStyle = ParsingDirective.InternalsOnly;
            ParsingDirective parsingForCutter = ParsingDirective.InternalsOnly;
            //If the mark tool is on the perimeter list we need to remove it from there
            //and make sure the mark tools are placed first
            if (sortingOptions.MarkingOrder == MarkSortOrder.MarkAllFirstThenContinue || 
                sortingOptions.MarkingOrder == MarkSortOrder.MarkAllFirstThenPause ||
                (sortingOptions.MarkingOrder == MarkSortOrder.Normal && isSpecialSorting))
            {
                // In this mode, marking gets its own passes ahead of the internal and perimeter
                // tools.
                int markToolCount = markToolsList.Count;
                while (markToolCount > 0)
                {
                    // Mounting goes in passes. Tools that do not fit are set aside and pushed back
                    // onto the stack for the next pass.
                    while (mountpoints.HasAvailableMountPoints() && listOfTools.Any())
                    {
                        Tool tool = listOfTools.Pop();
                        if (mountpoints.MountTool(tool))
                        {
                            // A mark tool that is also a perimeter tool is handled here. Its
                            // cutter pass then uses the InternalsAndPerimeter directive.
                            if (perimeterToolsList.Contains(tool))
                            {
                                perimeterToolsList.Remove(tool);
                                parsingForCutter = ParsingDirective.InternalsAndPerimeter;
                            }

                            pattern.Add(tool);
                            parsingList.Add(tool);
                            markToolCount--;
                            if (markToolCount == 0)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // A rejected tool is retried in the next pass. If it is never
                            // accepted, the outer loop ends once a pass mounts nothing.
                            retryList.Push(tool);
                        }
                    }

                    // Pushing the retry stack back onto the tool stack restores their original
                    // relative order.
                    while (retryList.Count > 0)
                    {
                        listOfTools.Push(retryList.Pop());
                    }

                    result.AddRange(pattern);

                    // A pass on cleared mount points that mounts nothing means the remaining
                    // tools cannot be mounted in any later pass either.
                    if (pattern.Count == 0)
                    {
                        break;
                    }

                    //Only need the break if we have more than one set of tools
                    if (!listOfTools.Any())
                    {
                        break;
                    }

                    // Mount points are cleared before the next batch of marks.
                    mountpoints.ClearMountPoints(false);

                    //I dont know if this needs to be done, I think it does BUT we should look at replacing the lot of these objects
                    //with an actual object at some point.
                    SortingOptions specialPassOptions = sortingOptions.With();

                    result.Add(new PassBreak(specialPassOptions,
                                             parsingForCutter));
                    pattern.Clear();
                }

                if (result.Any())
                {
                    // With MarkAllFirstThenContinue, the final break after the marks continues without a pause.
                    PassOptions passOptions = sortingOptions.MarkingOrder == MarkSortOrder.MarkAllFirstThenContinue ? PassOptions.ContinueOnComplete : PassOptions.PauseOnComplete;
                    result.Add(new PassBreak(sortingOptions, parsingForCutter, passOptions));
                }

                parsingList.Clear();
                pattern.Clear();
                mountpoints.ClearMountPoints(false);
            }
            else
            {
                foreach (Tool markTool in markToolsList)
                {
                    if (perimeterToolsList.Contains(markTool))
                    {
                        perimeterToolsList.Remove(markTool);
                        parsingStyle = ParsingDirective.InternalsAndPerimeter;
                    }
                }

                // Otherwise, mark tools are mixed in with internals by priority, and no separate
                // pass is made for them.
                internalToolsList.AddRange(markToolsList);
                internalToolsList = OrderedToolList(desiredToolPriority, internalToolsList);
            }

            // Without cycle optimisation, or with special sorting, perimeter tools are folded into
            // internals too, so there is no separate perimeter phase.
            if (sortingOptions.CycleOptimization == CycleOptimization.EnforceInsideOut || isSpecialSorting)
            {
                internalToolsList.AddRange(perimeterToolsList);
                perimeterToolsList.Clear();
                internalToolsList = OrderedToolList(desiredToolPriority, internalToolsList);
                parsingStyle = isSpecialSorting ? ParsingDirective.InternalsOnly : ParsingDirective.InternalsAndPerimeter;
            }

            // Same pass-by-pass mounting as for marks. Mount points are not cleared first when the
            // else branch above was taken.
            listOfTools = new Stack<Tool>(internalToolsList.Reverse<Tool>());
            retryList = new Stack<Tool>();
            int toolCount = internalToolsList.Count;
            bool internalExists = toolCount > 0;
            if (internalExists)
            {
                while (toolCount > 0)
                {
                    while (mountpoints.HasAvailableMountPoints() && listOfTools.Any())
                    {
                        Tool tool = listOfTools.Pop();
                        if (mountpoints.MountTool(tool))
                        {
                            pattern.Add(tool);
                            parsingList.Add(tool);
                            toolCount--;
                            if (toolCount == 0)
                            {
                                break;
                            }
                        }
                        else
                        {
                            retryList.Push(tool);
                        }
                    }

                    while (retryList.Count > 0)
                    {
                        listOfTools.Push(retryList.Pop());
                    }

                    result.AddRange(pattern);
                    //Only need the break if we have more than one set of tools; a pass that mounts
                    //nothing ends the passes too, as no later pass can mount the rest
                    if (!listOfTools.Any() || pattern.Count == 0)
                    {
                        break;
                    }

                    result.Add(new PassBreak(sortingOptions, parsingStyle));
                    parsingList.Clear();
                    mountpoints.ClearMountPoints(false);
                    pattern.Clear();
                }
            }

            // When no perimeter tools are left, close the internal passes and finish.
            if (perimeterToolsList.Count == 0)
            {
                if (internalExists)
                {
                    result.Add(new PassBreak(sortingOptions, parsingStyle));
                }

                return SortingResult.Success;
            }
            // Perimeter tools already mounted in the last internal pass are taken out, so they are
            // not mounted again.
            List<Tool> internalTools = new List<Tool>();
            foreach (Tool tool in parsingList)
            {
                int toolIndex = perimeterToolsList.FindIndex(t => TimelineToolComparer.IsEqual(t, tool));
                if (toolIndex >= 0)
                {
                    Tool actualTool = perimeterToolsList[toolIndex];
                    perimeterToolsList.Remove(actualTool);

                    internalTools.Add(actualTool);
                }
            }

            // If every remaining perimeter tool fits next to what is mounted now, they all go in
            // one Cycle pass.
            if (mountpoints.MountTools(perimeterToolsList))
            {
                result.AddRange(perimeterToolsList);

                result.Add(new PassBreak(sortingOptions, ParsingDirective.InternalsAndPerimeter));

                return SortingResult.Success;
            }

            if (internalExists)
            {
                // Otherwise the internal passes are closed with InternalsOnly, and perimeter work starts
                // again, keeping the shared tools mounted.
                result.Add(new PassBreak(sortingOptions, ParsingDirective.InternalsOnly));
            }

            parsingList.Clear();
            parsingList.AddRange(internalTools);
            mountpoints.ClearMountPoints(false);
            mountpoints.MountTools(internalTools);
            pattern.Clear();
            pattern.AddRange(parsingList);
            listOfTools = new Stack<Tool>(perimeterToolsList.Reverse<Tool>());
            retryList.Clear();
            toolCount = perimeterToolsList.Count;

            // Each pass ends with PartialPerimeter; the last one ends with PerimeterOnly.
            do
            {
                while (mountpoints.HasAvailableMountPoints() && listOfTools.Any())
                {
                    Tool tool = listOfTools.Pop();
                    if (mountpoints.MountTool(tool))
                    {
                        pattern.Add(tool);
                        parsingList.Add(tool);
                        toolCount--;
                        if (toolCount == 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        retryList.Push(tool);
                    }
                }

                while (retryList.Count > 0)
                {
                    listOfTools.Push(retryList.Pop());
                }

                result.AddRange(pattern);
                // A pass that mounts nothing ends the passes too: the next would mount nothing either.
                if (!listOfTools.Any() || pattern.Count == 0)
                {
                    result.Add(new PassBreak(sortingOptions, ParsingDirective.PerimeterOnly));
                    return SortingResult.Success;
                }

                result.Add(new PassBreak(sortingOptions, ParsingDirective.PartialPerimeter));
                pattern.Clear();
                parsingList.Clear();
                mountpoints.ClearMountPoints(false);
            }
            while (toolCount > 0);

            return SortingResult.Success;
        }

        public static IEnumerable<Tool> GetToolList(Nest nest, PerimeterPathOptions perimeterPathOptions, ToolMap toolMap)
        {
            return GetToolList(nest.Copies.Select(copy => copy), perimeterPathOptions, toolMap);
        }

        public static IEnumerable<Tool> GetToolList(IEnumerable<Copy> copies, PerimeterPathOptions perimeterPathOptions, ToolMap toolMap)
        {
            return GetToolList(copies.SelectMany(
                copy => copy.Source.GetPerimeterResult(perimeterPathOptions).AllEntities,
                (copy, entity) => entity),
                toolMap);
        }

        public static IEnumerable<Tool> GetToolList(IEnumerable<Entity> entities, ToolMap toolMap)
        {
            // The input is materialised once, in case it can only be read a single time.
            IEnumerable<Entity> ents = entities as IList<Entity> ?? entities.ToList();
            try
            {
                // An entity whose layer is not in the map makes this return an empty list instead
                // of throwing.
                return ents.GetReferencedTools(toolMap);
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                return new List<Tool>();
            }
        }
    }
}
