/*
 * Sorts plotted perimeter entities into horizontal, vertical, non-axial and non-line groups, then
 * merges lines that overlap or touch. ProcessHorizontalVertical walks each frame and regroups its
 * internal entities. It then feeds the frame perimeter, the regrouped perimeter and each path
 * through ExtractHorizontalAndVertical, which splits polylines into one-segment lines and
 * classifies lines by slope within a tolerance. CombineHorizontalLines and CombineVerticalLines
 * group lines by layer, cluster them across the axis and join runs along it, while
 * CombineCommonLines merges any same-layer parallel lines using a pair of stacks. Several of these
 * steps call Reverse, WithStart or WithEnd on the lines passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting.Sorting.Collections;

namespace Quaneren.Core.Plotting.Sorting.Extensions
{
    public static class EntityCollections
    {
        /// <summary>
        /// The five output lists are shared by every frame, so the returned collections hold all
        /// frames' entities together. The frame's own perimeter is passed with
        /// linesAndPolylinesOnly false, so one line or polyline in it is enough to trigger
        /// splitting. The regrouped perimeter and each path pass true, so any of them holding an
        /// entity that is neither a line nor a polyline goes whole into nonLines.
        /// </summary>
        public static HorizontalVerticalEntityCollections ProcessHorizontalVertical(
            this IEnumerable<PlotPerimeterResult> frameResult,
            double horizontalVerticalTolerance = 0.001)
        {
            var discrete = new List<Entity>();
            var nonLines = new List<ContinuousEntity>();
            var horizontal = new List<LineEntity>();
            var vertical = new List<LineEntity>();
            var nonAxial = new List<LineEntity>();

            foreach (var frame in frameResult)
            {
                var coll1 = new EntityCollection(frame.Internals);
                var result = coll1.GetGroupedEntities(new PerimeterOptions(true));
                discrete.AddRange(result.DiscreteEntities);
                frame.Perimeter.ExtractHorizontalAndVertical(horizontal, vertical, nonAxial, nonLines,false, horizontalVerticalTolerance);
                result.Perimeter.ExtractHorizontalAndVertical(horizontal, vertical, nonAxial, nonLines,true, horizontalVerticalTolerance);
                foreach (var path in result.PathsResult)
                {
                    path.ExtractHorizontalAndVertical(horizontal, vertical, nonAxial, nonLines, true, horizontalVerticalTolerance);
                }
            }

            return new HorizontalVerticalEntityCollections(discrete, nonLines, horizontal, vertical, nonAxial);
        }

        /// <summary>
        /// Returns false for an empty list. With linesAndPolylinesOnly, one entity that is neither
        /// a LineEntity nor a PolyEntity makes the answer false even if lines are present;
        /// otherwise a single line or polyline is enough.
        /// </summary>
        private static bool CollectionHasLines(this IList<ContinuousEntity> cEntities, bool linesAndPolylinesOnly)
        {
            if (linesAndPolylinesOnly && cEntities.Any(e => e is not LineEntity && e is not PolyEntity))
            {
                return false;
            }

            return cEntities.Any(e => e is LineEntity || e is PolyEntity);
        }

        public static bool IsHorizontal(this LineEntity line, double tolerance = 0.001)
        {
            return IsHorizontal(line.Geometry, tolerance);
        }

        /// <summary>
        /// The comparison is strict: with tolerance 0.001, endpoints at Y 1.0 and 1.0005 count as
        /// horizontal, while 1.0 and 1.001 do not.
        /// </summary>
        public static bool IsHorizontal(this Line2d line, double tolerance = 0.001)
        {
            return Math.Abs(line.A.Y - line.B.Y) < tolerance;
        }

        public static bool IsVertical(this LineEntity line, double tolerance = 0.001)
        {
            return IsVertical(line.Geometry, tolerance);
        }
        /// <summary>
        /// Same strict test on the X difference, so with tolerance 0.001 an X gap of exactly 0.001
        /// is not vertical.
        /// </summary>
        public static bool IsVertical(this Line2d line, double tolerance = 0.001)
        {
            return Math.Abs(line.A.X - line.B.X) < tolerance;
        }

        /// <summary>
        /// Lines and entities other than polylines pass through as they are. Each polyline segment
        /// becomes a new LineEntity that carries the polyline's layer and secondary layers, the
        /// default seam and an empty dynamic entity list, with the remaining constructor arguments
        /// set to null, -1 or false.
        /// </summary>
        public static List<ContinuousEntity> BustUpPolylines(this IEnumerable<ContinuousEntity> cEntities)
        {
            var result = new List<ContinuousEntity>();
            foreach (var entity in cEntities)
            {
                if (entity is LineEntity line)
                {
                    result.Add(line);
                }
                else if (entity is PolyEntity polyLine)
                {
                    foreach (var segment in polyLine.Geometry.Segments)
                    {
                        result.Add(new LineEntity(polyLine.Layer, polyLine.SecondaryLayers, segment, ContinuousEntity.DefaultSeam, new List<DynamicEntity>().AsReadOnly(), null, -1, null, null, false));
                    }
                }
                else
                {
                    result.Add(entity);
                }
            }
            return result;
        }
        public static void ExtractHorizontalAndVertical(this IList<ContinuousEntity> entities, ICollection<LineEntity> horizontalLines, ICollection<LineEntity> verticalLines, ICollection<LineEntity> nonAxialLines, List<ContinuousEntity> nonLineEntities, bool linesAndPolylinesOnly, double tolerance)
        {
            // When the check fails, the entities are appended unchanged, so polylines in such a
            // collection are not split and their lines are not classified.
            if (entities.CollectionHasLines(linesAndPolylinesOnly))
            {
                foreach (var entity in entities.BustUpPolylines())
                {
                    if (entity is LineEntity line)
                    {
                        // Horizontal is tested before vertical, so a line that is short in both
                        // directions, such as a zero-length one, lands in horizontalLines.
                        if (line.IsHorizontal(tolerance))
                        {
                            horizontalLines.Add(line);
                        }
                        else if (line.IsVertical(tolerance))
                        {
                            verticalLines.Add(line);
                        }
                        else
                        {
                            nonAxialLines.Add(line);
                        }
                    }
                    else
                    {
                        nonLineEntities.Add(entity);
                    }
                }
            }
            else
            {
                nonLineEntities.AddRange(entities);
            }
        }

        /// <summary>
        /// Groups lines by layer, sorts them by A.Y and clusters lines whose A.Y lies within
        /// tolerance of the first line of the current cluster, not of the previous line. With
        /// tolerance 0.011 and A.Y values 0, 0.01 and 0.02, the first two form a cluster; 0.02
        /// starts a new one because it is 0.02 from 0. Each cluster is then merged along X, and a
        /// layer holding a single line is returned as is.
        /// </summary>
        public static List<LineEntity> CombineHorizontalLines(this IEnumerable<LineEntity> lines, double tolerance = 0.011)
        {
            var result = new List<LineEntity>();
            var groupedByLayer = lines.GroupBy(l => l.Layer);
            foreach (var lineGroup in groupedByLayer)
            {
                var lineList = new List<LineEntity>(lineGroup);
                lineList.Sort((x, y) => x.A.Y.CompareTo(y.A.Y));
                if (lineList.Count == 0)
                {
                    continue;
                }
                if (lineList.Count == 1)
                {
                    result.Add(lineList.First());
                    continue;
                }
                
                var startY = lineList[0].A.Y;
                var lineSet = new List<LineEntity>{lineList[0]};
                var workingSet = new List<List<LineEntity>>();
                foreach (var line in lineList.Skip(1))
                {
                    if (Math.Abs(line.A.Y - startY) <= tolerance)
                    {
                        lineSet.Add(line);
                        continue;
                    }
                    workingSet.Add(lineSet);
                    startY = line.A.Y;
                    lineSet = new List<LineEntity> { line };
                }
                // The last open cluster is added here because the loop only closes a cluster when
                // a farther line appears.
                workingSet.Add(lineSet);

                foreach (var workingSets in workingSet)
                {
                    result.AddRange(workingSets.RemoveAndConnectHorizontalLines(tolerance));
                }
            }
            return result;
        }

        private static IEnumerable<LineEntity> RemoveAndConnectHorizontalLines(this IEnumerable<LineEntity> cEntities, double tolerance)
        {
            var entities = new List<LineEntity>(cEntities);
            if (entities.Count <= 1)
                return entities;
            // Reverse is called on each line whose A lies right of B. The sort orders by A.X, and
            // the merge compares Start and End X values as the left and right ends.
            foreach (var line in entities.Where(line => line.A.X > line.B.X))
            {
                line.Reverse();
            }

            entities.Sort((x, y) => x.A.X.CompareTo(y.A.X));
            var sortedEntities = new Queue<LineEntity>(entities);
            var workingSet = new List<LineEntity>();
            var overTheEdgeStuff = new List<LineEntity>();
            // Each outer pass takes the leftmost remaining line and grows it rightward. Lines that
            // cannot join it are deferred and requeued in their sorted order for the next pass.
            // Example with tolerance 0.011: from [0,2], [1,3] and [5,6], the first line is
            // extended to [0,3] and [5,6] is emitted alone on the next pass. A line [2.005,4]
            // would also join [0,2], because its start lies inside the tolerance circle around
            // that end.
            while (sortedEntities.Any())
            {
                var badBoy = sortedEntities.Dequeue();
                while (sortedEntities.Any())
                {
                    var workMan = sortedEntities.Dequeue();
                    // && binds tighter than ||, so a line is deferred when its layer differs, or
                    // when it starts right of the current end and outside the tolerance circle
                    // around that end.
                    if (workMan.Layer != badBoy.Layer || workMan.Start.X > badBoy.End.X && !badBoy.End.IsWithinCircle(workMan.Start, tolerance))
                    {
                        overTheEdgeStuff.Add(workMan);
                        continue;
                    }
                    // A line ending at or left of the current end lies inside the run and is
                    // dropped.
                    if (workMan.End.X <= badBoy.End.X)
                    {
                        continue;
                    }

                    // The run keeps its start and takes the absorbed line's end point.
                    badBoy = badBoy.WithEnd(workMan.End);
                }
                workingSet.Add(badBoy);
                // The deferred lines become the whole queue for the next pass and are then cleared
                // from the deferral list.
                sortedEntities.Clear();
                foreach (var line in overTheEdgeStuff)
                {
                    sortedEntities.Enqueue(line);
                }
                overTheEdgeStuff.Clear();
            }

            return workingSet;
        }



        /// <summary>
        /// Mirrors CombineHorizontalLines with X and Y swapped: it clusters by A.X within tolerance
        /// of each cluster's first line and merges each cluster along Y.
        /// </summary>
        public static List<LineEntity> CombineVerticalLines(this IEnumerable<LineEntity> lines, double tolerance = 0.011)
        {
            var result = new List<LineEntity>();
            var groupedByLayer = lines.GroupBy(l => l.Layer);
            foreach (var lineGroup in groupedByLayer)
            {
                var lineList = new List<LineEntity>(lineGroup);
                lineList.Sort((x, y) => x.A.X.CompareTo(y.A.X));
                if (lineList.Count == 0)
                {
                    continue;
                }
                if (lineList.Count == 1)
                {
                    result.Add(lineList.First());
                    continue;
                }
                
                var startX = lineList[0].A.X;
                var lineSet = new List<LineEntity>{lineList[0]};
                var workingSet = new List<List<LineEntity>>();
                foreach (var line in lineList.Skip(1))
                {
                    if (Math.Abs(line.A.X - startX) <= tolerance)
                    {
                        lineSet.Add(line);
                        continue;
                    }
                    workingSet.Add(lineSet);
                    startX = line.A.X;
                    lineSet = new List<LineEntity> { line };
                }
                workingSet.Add(lineSet);

                foreach (var workingSets in workingSet)
                {
                    result.AddRange(workingSets.RemoveAndConnectVerticalLines(tolerance));
                }
            }
            return result;
        }
        /// <summary>
        /// Same run merging as RemoveAndConnectHorizontalLines, but along Y. Reverse is called on
        /// lines whose A lies above B, the lines are sorted by A.Y, and each pass grows the lowest
        /// remaining line upward.
        /// </summary>
        private static IEnumerable<LineEntity> RemoveAndConnectVerticalLines(this IEnumerable<LineEntity> cEntities, double tolerance)
        {
            var entities = new List<LineEntity>(cEntities);
            if (entities.Count <= 1)
                return entities;

            foreach (var line in entities.Where(line => line.A.Y > line.B.Y))
            {
                line.Reverse();
            }

            entities.Sort((x, y) => x.A.Y.CompareTo(y.A.Y));
            var sortedEntities = new Queue<LineEntity>(entities);
            var workingSet = new List<LineEntity>();
            var overTheEdgeStuff = new List<LineEntity>();
            while (sortedEntities.Any())
            {
                var badBoy = sortedEntities.Dequeue();
                while (sortedEntities.Any())
                {
                    var workMan = sortedEntities.Dequeue();
                    if (workMan.Layer != badBoy.Layer || workMan.Start.Y > badBoy.End.Y && !badBoy.End.IsWithinCircle(workMan.Start, tolerance))
                    {
                        overTheEdgeStuff.Add(workMan);
                        continue;
                    }
                    if (workMan.End.Y <= badBoy.End.Y)
                    {
                        continue;
                    }

                    badBoy = badBoy.WithEnd(workMan.End);
                }
                workingSet.Add(badBoy);
                sortedEntities.Clear();
                foreach (var line in overTheEdgeStuff)
                {
                    sortedEntities.Enqueue(line);
                }
                overTheEdgeStuff.Clear();
            }

            return workingSet;
        }

        /// <summary>
        /// Grows a current line by absorbing same-layer parallel lines popped from a stack. Lines
        /// that do not fit are parked in unMatched and pushed back after every merge, so they are
        /// retried against the longer line. A Stack built from the sequence pops its last element
        /// first. When the working stack empties, the current line is final and the parked lines
        /// become the new working set.
        /// </summary>
        public static List<LineEntity> CombineCommonLines(this IEnumerable<LineEntity> cEntities, double tolerance = 0.011)
        {
            var result = new List<LineEntity>();
            var workingSet = new Stack<LineEntity>(cEntities);
            var unMatched = new Stack<LineEntity>();
            if (!workingSet.Any())
            {
                return result;
            }
            if (workingSet.Count == 1)
            {
                result.Add(workingSet.Pop());
                return result;
            }

            var currentLine = workingSet.Pop();
            while (workingSet.Any())
            {
                var nextLine = workingSet.Pop();
                if (currentLine.Layer != nextLine.Layer)
                {
                    unMatched.Push(nextLine);
                }
                else if (!currentLine.Geometry.IsParallel(nextLine.Geometry, tolerance, out var coLinear))
                {
                    unMatched.Push(nextLine);
                }
                else if (coLinear)
                {
                    // For collinear lines, all four endpoint pairings are measured and the
                    // farthest pair becomes the new geometry, whether the lines overlap or lie
                    // apart. Example: current (0,0)-(2,0) and next (1,0)-(5,0) give distances 1,
                    // 5, 1 and 3, so the result runs (0,0)-(5,0).
                    var lineInfo = new List<LineInfo> {
                            new(currentLine.A, nextLine.A, currentLine.A.DistanceTo(nextLine.A)),
                            new(currentLine.A, nextLine.B, currentLine.A.DistanceTo(nextLine.B)),
                            new(currentLine.B, nextLine.A, currentLine.B.DistanceTo(nextLine.A)),
                            new(currentLine.B, nextLine.B, currentLine.B.DistanceTo(nextLine.B)),
                        }
                        .OrderBy(l => l.Distance).ToList();
                    currentLine = currentLine.With(geometry: new Line2d(lineInfo.Last().Start, lineInfo.Last().End));
                    while (unMatched.Any())
                    {
                        workingSet.Push(unMatched.Pop());
                    }
                }
                else if (CanCombine(currentLine, nextLine, tolerance))
                {
                    // Lines that are parallel but not collinear, and that CanCombine accepts, are
                    // ordered so comb1 has the greater arc length; on a tie the current line
                    // becomes comb1.
                    var (comb1, comb2) =
                        currentLine.GetArcLength() < nextLine.GetArcLength()
                            ? (nextLine, currentLine)
                            : (currentLine, nextLine);
                    var aIsBetween = comb2.A.IsBetween(comb1.A, comb1.B, tolerance);
                    var bIsBetween = comb2.B.IsBetween(comb1.A, comb1.B, tolerance);
                    // If neither end of the shorter line lies between the longer line's ends,
                    // nothing merges. If both do, the shorter line is absorbed. If only one does,
                    // the longer line is stretched to the shorter line's other end.
                    if (!aIsBetween && !bIsBetween)
                    {
                        unMatched.Push(nextLine);
                    }
                    else if (aIsBetween && bIsBetween)
                    {
                        currentLine = comb1;
                        while (unMatched.Any())
                        {
                            workingSet.Push(unMatched.Pop());
                        }
                    }
                    else if (aIsBetween)
                    {
                        currentLine = GetLongestLine(comb1, comb2.B);
                        while (unMatched.Any())
                        {
                            workingSet.Push(unMatched.Pop());
                        }
                    }
                    else
                    {
                        currentLine = GetLongestLine(comb1, comb2.A);
                        while (unMatched.Any())
                        {
                            workingSet.Push(unMatched.Pop());
                        }
                    }
                }
                else
                {
                    unMatched.Push(nextLine);
                }

                // The current line is finished only when the working stack is empty. The parked
                // lines then restart the scan, and a single remaining line is output directly
                // because it has nothing to pair with.
                if (workingSet.Any())
                {
                    continue;
                }
                result.Add(currentLine);
                while (unMatched.Any())
                {
                    workingSet.Push(unMatched.Pop());
                }

                if (workingSet.Count > 1)
                {
                    currentLine = workingSet.Pop();
                }
                else if (workingSet.Any())
                {
                    result.Add(workingSet.Pop());
                }

            }

            return result;
        }

        /// <summary>
        /// Moves whichever endpoint is nearer to pt. For line (0,0)-(4,0) and pt (6,0), A is 6 away
        /// and B is 2, so End becomes (6,0); equal distances move Start.
        /// </summary>
        private static LineEntity GetLongestLine(LineEntity line, Point2d pt)
        {
            var aDist = line.A.DistanceTo(pt);
            var bDist = line.B.DistanceTo(pt);
            if (aDist > bDist)
            {
                return line.WithEnd(pt);
            }
            return line.WithStart(pt);

        }

        private static LineEntity CombineColinearLines(LineEntity line1, LineEntity line2, double tolerance)
        {
            var combAtoLine1A = line1.A.DistanceTo(line2.A);
            var combAtoLine1B = line1.A.DistanceTo(line2.B);
            if (combAtoLine1A <= tolerance)
            {
                return line1.WithStart(line2.End);
            }

            if (combAtoLine1B <= tolerance)
            {
                return line1.WithStart(line2.Start);
            }

            return combAtoLine1A > combAtoLine1B
                ? line1.WithEnd(line2.Start)
                : line1.WithEnd(line2.End);
        }

        /// <summary>
        /// True when either end of line2 is within tolerance by DistanceToLine measured against
        /// line1's A and B. CombineCommonLines applies this only to lines already judged parallel.
        /// </summary>
        private static bool CanCombine(LineEntity line1, LineEntity line2, double tolerance)
        {
            var span1 = line2.A.DistanceToLine(line1.A, line1.B);
            var span2 = line2.B.DistanceToLine(line1.A, line1.B);
            return span1 <= tolerance || span2 <= tolerance;
        }
    }

    /// <summary>
    /// Holds one endpoint pairing and its distance, so CombineCommonLines can order the pairings
    /// and take the farthest-apart one.
    /// </summary>
    internal class LineInfo
    {
        public Point2d Start { get; }
        public Point2d End { get; }

        public double Distance { get; }

        public LineInfo(Point2d start, Point2d end, double distance)
        {
            Start = start;
            End = end;
            Distance = distance;
        }
    }
}
