/*
 * Turns one pattern cell into a grid of rows by columns copies, returning a new pattern whose
 * outside is four long border lines and whose cell joins are shared boundary lines. MakeArray runs
 * a fixed sequence of private steps that all read and rewrite the shared _entities collection.
 * First, perimeter seams and rectangles become plain segments, and perimeter polylines are cut
 * where they lie on the cell bounds. Those edge lines are then removed after their notches are
 * moved onto the border lines and onto two boundary templates. Next the cell is copied across the
 * grid, collinear lines are merged, and the templates are repeated between cells.
 * CreatePatternBorders has to run before RemovePerimeterLines, because the notch-moving methods
 * read and replace the border and template fields it sets.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core.Patterns
{
    using Position = Quaneren.Core.Entities.Notches.Position;

    /// <summary>
    /// Holds the cell pattern, the grid size and the working state that the steps of MakeArray
    /// share through instance fields.
    /// </summary>
    class ArrayWorker
    {
        private readonly Pattern _pattern;
        private readonly int _rows;
        private readonly int _columns;
        /// <summary>
        /// Used by BoundsSide: a line lies on a cell edge only when both of its endpoints are
        /// within this distance of the same bound coordinate.
        /// </summary>
        private readonly double _lineRemovalTolerance;
        /// <summary>
        /// Bounds of the original single cell, taken once in the constructor. Every step measures
        /// against these even after _entities has changed, and the cell width and height are the
        /// step sizes of the grid.
        /// </summary>
        private readonly RectangularBounds _patternBounds;

        /// <summary>
        /// Working copy of the cell entities, created in MakeArray and grown into the whole array
        /// by the later steps.
        /// </summary>
        private EntityCollection _entities;

        /// <summary>
        /// Layer given to the four borders, taken where possible from an entity already on the cell
        /// edge.
        /// </summary>
        private Layer _borderLayer;

        /// <summary>
        /// The four borders run counterclockwise around the whole array: top runs right to left,
        /// left runs downward, bottom runs left to right, and right runs upward. The notch-moving
        /// methods depend on these directions.
        /// </summary>
        private LineEntity _leftBorder;
        /// <summary>
        /// Starts as a copy of the left border, so it runs top to bottom. It collects notches from
        /// both the left and right cell edges, and AddBoundaries repeats it at each interior column
        /// join.
        /// </summary>
        private LineEntity _verticalTemplate;

        private LineEntity _rightBorder;

        private LineEntity _topBorder;
        /// <summary>
        /// Starts as a copy of the bottom border, so it runs left to right. It collects notches
        /// from both the top and bottom cell edges and is repeated at each interior row join.
        /// </summary>
        private LineEntity _horizontalTemplate;

        private LineEntity _bottomBorder;

        /// <summary>
        /// Rows and columns are not checked. With 1 and 1, nothing is copied and no interior
        /// boundaries are added, so the result is the cell alone wrapped in the four borders.
        /// </summary>
        public ArrayWorker(Pattern pattern, int rows, int columns, double lineRemovalTolerance)
        {
            _pattern = pattern;
            _rows = rows;
            _columns = columns;
            _lineRemovalTolerance = lineRemovalTolerance;
            _patternBounds = pattern.GetBounds();
        }

        public Pattern MakeArray()
        {
            // The pattern's collection is cloned so the steps can add and remove entities without
            // changing the input pattern.
            _entities = _pattern.Entities.Clone();

            // With no continuous entities there is nothing to tile, so the input pattern itself is
            // returned instead of an array.
            if (_entities.ContinuousEntities.Any().Equals(false))
                return _pattern;

            /*
             * Need to convert seams to entities because otherwise, some notches could end up on the exterior of the
             * pattern where the seam is.
             */
            ConvertSeamsToEntities();
            //We need to split these apart for the later algorithm to work.
            ReplaceRectangles();

            // Perimeter polylines are cut so that the pieces lying on the cell edge become
            // separate entities, which the next steps can detect as lines and remove.
            SplitPolyLines();

            // Borders and templates must exist before RemovePerimeterLines, because it adds
            // notches to them.
            CreatePatternBorders();

            // Runs before duplication so that the removed edge lines are never copied into the
            // other cells.
            RemovePerimeterLines();

            DuplicatePatternEntities();

            // Neighbouring copies leave collinear pieces end to end; this step joins them into
            // single lines.
            CombineParallelConnectedLines();

            //We need to create boundary lines.
            AddBoundaries();

            // The result is built from the input pattern with the new entities and a derived
            // perimeter type.
            return _pattern
                .With(entities: _entities, perimeterType: PerimeterType.Derived)
                .CenterEntities(false)
                .WithCounterClockwisePerimeter();
        }

        /// <summary>
        /// Groups the perimeter counterclockwise and takes the entities that carry a seam.
        /// Seam.ConvertSeamsToEntities then returns the seam entities to drop and the plain
        /// entities to add in their place.
        /// </summary>
        private void ConvertSeamsToEntities()
        {
            var groups = _entities.GetGroupedEntities(
                _pattern.PerimeterOptions,
                DirectionConstraint.CounterClockwise,
                CycleGroups.Perimeter);

            var entitiesWithSeams = groups.Perimeter.Where(e => e.HasSeam);

            var (seams, entities) = Seam.ConvertSeamsToEntities(groups, entitiesWithSeams);

            _entities.RemoveRange(seams);
            _entities.AddRange(entities);
        }

        /// <summary>
        /// Replaces each perimeter RectangleEntity with its AsPoly form, so that SplitPolyLines,
        /// which only looks at PolyEntity, can cut the rectangle's sides on the cell edge. The sets
        /// keep the same entity from being collected twice.
        /// </summary>
        private void ReplaceRectangles()
        {
            var existingRectangles = new HashSet<Entity>();
            var polyLines = new HashSet<Entity>();

            // The perimeter is regrouped here because the seam step has already changed _entities.
            // Each later step regroups for the same reason.
            var rectangles = _entities
                                .GetGroupedEntities(
                                    _pattern.PerimeterOptions,
                                    DirectionConstraint.CounterClockwise,
                                    CycleGroups.Perimeter)
                                .Perimeter
                                .Where(e => e is RectangleEntity)
                                .Cast<RectangleEntity>();

            foreach (var rectangle in rectangles)
            {
                existingRectangles.Add(rectangle);
                polyLines.Add(rectangle.AsPoly);
            }

            _entities.RemoveRange(existingRectangles);
            _entities.AddRange(polyLines);
        }

        /// <summary>
        /// Reports which cell edge a line lies on, testing both endpoints against one bound
        /// coordinate. Sides are tried in the order top, left, bottom, right, so a short line near
        /// a corner that fits two sides gets the first match. Example: with Max.Y 10 and tolerance
        /// 0.01, a line from (0, 10.005) to (5, 9.998) is Top.
        /// </summary>
        private Side BoundsSide(Line2d line, RectangularBounds bounds)
        {
            bool WithinTolerance(double val1, double val2, double testVal)
                => Math.Abs(val1 - testVal) <= _lineRemovalTolerance &&
                   Math.Abs(val2 - testVal) <= _lineRemovalTolerance;

            if (WithinTolerance(line.A.Y, line.B.Y, bounds.Max.Y))
                return Side.Top;
            if (WithinTolerance(line.A.X, line.B.X, bounds.Min.X))
                return Side.Left;
            if (WithinTolerance(line.A.Y, line.B.Y, bounds.Min.Y))
                return Side.Bottom;
            if (WithinTolerance(line.A.X, line.B.X, bounds.Max.X))
                return Side.Right;

            return Side.None;
        }

        /// <summary>
        /// True when BoundsSide finds any edge for the line.
        /// </summary>
        private bool LineOnBounds(Line2d line, RectangularBounds bounds) => !BoundsSide(line, bounds)
                                                                                .Equals(Side.None);

        /// <summary>
        /// Cuts each perimeter polyline at both ends of every segment lying on the cell edge, so
        /// that each such segment comes out as a separate entity. A polyline with no such segment,
        /// or whose Split reports None, is kept whole.
        /// </summary>
        private void SplitPolyLines()
        {
            var entitiesToAdd = new HashSet<Entity>();
            var entitiesToRemove = new HashSet<Entity>();

            var polyLines = _entities
                            .GetGroupedEntities(
                                _pattern.PerimeterOptions,
                                DirectionConstraint.CounterClockwise,
                                CycleGroups.Perimeter)
                            .Perimeter
                            .Where(e => e is PolyEntity)
                            .Cast<PolyEntity>();

            foreach (var polyLine in polyLines)
            {
                //Split each segment into a different entity.
                var segments = polyLine.Geometry.Segments.ToList();

                // A set, because adjacent edge segments share an index: if segments 1 and 2 both
                // lie on the edge, the positions are {1, 2, 3}.
                var splitPositionsSet = new HashSet<int>();

                // Runs Count - 1 times, once for each segment between consecutive points.
                foreach (var i in Enumerable.Range(0, polyLine.Geometry.Count - 1))
                {
                    var segment = segments[i];

                    if (!LineOnBounds(segment, _patternBounds)) continue;

                    splitPositionsSet.Add(i);
                    splitPositionsSet.Add(i + 1);
                }

                if (splitPositionsSet.Any().Equals(false)) continue;

                var splitPositions = new List<int>(splitPositionsSet);

                // HashSet order is not defined, so the indices are sorted before they are passed
                // to Split.
                splitPositions.Sort();

                var result = polyLine.Split(splitPositions.ToArray());

                if (result.Type.Equals(EntitySplitResult.SplitType.None))
                    continue;

                // Replacements are collected and applied after the loop, because the polylines
                // being enumerated come from a grouping built over _entities.
                entitiesToRemove.Add(polyLine);
                entitiesToAdd.UnionWith(result.Result);
            }

            _entities.RemoveRange(entitiesToRemove);
            _entities.AddRange(entitiesToAdd);
        }

        private void CreatePatternBorders()
        {
            var innerLines = _entities
                            .GetGroupedEntities(
                                _pattern.PerimeterOptions,
                                DirectionConstraint.CounterClockwise,
                                CycleGroups.Perimeter)
                            .Perimeter;

            // Chooses where the border layer comes from: the first perimeter line on the cell
            // edge, otherwise any perimeter entity, otherwise any entity. If there are no entities
            // at all, the default layer is used.
            var anchorEntity = innerLines.FirstOrDefault(
                                            e => e is LineEntity line && LineOnBounds(line.Geometry, _patternBounds))
                                ?? innerLines.FirstOrDefault()
                                ?? _entities.FirstOrDefault();

            _borderLayer = anchorEntity?.Layer ?? Layer.DefaultLayer;

            // This is the far corner of the whole array. Example: a cell from (0, 0) with width 10
            // and height 5, repeated in 3 columns and 2 rows, gives (30, 10).
            var max = new Point2d(
                _patternBounds.Min.X + (_patternBounds.Width * _columns),
                _patternBounds.Min.Y + (_patternBounds.Height * _rows));

            // min and legacyVerticalWidth serve as a running start point and end point, so each
            // border starts where the previous one ended. In the example above this gives top
            // (30,10) to (0,10), left (0,10) to (0,0), bottom (0,0) to (30,0), and right (30,0) to
            // (30,10).
            var min = max;
            var legacyVerticalWidth = new Point2d(_patternBounds.Min.X, max.Y);

            _topBorder = new LineEntity(_borderLayer, null, min, legacyVerticalWidth);

            min = legacyVerticalWidth;
            legacyVerticalWidth = new Point2d(_patternBounds.Min.X, _patternBounds.Min.Y);

            _leftBorder = new LineEntity(_borderLayer, null, min, legacyVerticalWidth);

            min = legacyVerticalWidth;
            legacyVerticalWidth = new Point2d(max.X, _patternBounds.Min.Y);

            _bottomBorder = new LineEntity(_borderLayer, null, min, legacyVerticalWidth);
            
            min = legacyVerticalWidth;

            legacyVerticalWidth = max;

            _rightBorder = new LineEntity(_borderLayer, null, min, legacyVerticalWidth);

            // Because the templates start from the bottom and left geometry, the horizontal joins
            // run left to right and the vertical joins run top to bottom. The
            // boundaryIsOppositeDirection arguments passed below depend on this.
            _horizontalTemplate = new LineEntity(_bottomBorder);
            _verticalTemplate = new LineEntity(_leftBorder);
        }

        /// <summary>
        /// Removes every perimeter line lying on the cell edge, after first moving its notches onto
        /// the matching border and template. Before its notches are measured, a line is turned if
        /// needed so it runs the same way as its border. The turning uses a reversed clone, so the
        /// stored entity itself is not altered.
        /// </summary>
        private void RemovePerimeterLines()
        {
            var toRemove = new HashSet<LineEntity>();

            var lines = _entities.GetGroupedEntities(
                                _pattern.PerimeterOptions,
                                DirectionConstraint.CounterClockwise,
                                CycleGroups.Perimeter)
                            .Perimeter
                            .Where(e => e is LineEntity e2 &&
                                        LineOnBounds(e2.Geometry, _patternBounds))
                            .Cast<LineEntity>();

            foreach (var line in lines)
            {
                toRemove.Add(line);

                switch (BoundsSide(line.Geometry, _patternBounds))
                {
                    // Not reached for lines that passed the LineOnBounds filter above, because
                    // that filter calls the same test with the same bounds.
                    case Side.None:
                        break;
                    case Side.Top:
                        if (line.A.X > line.B.X)
                        {
                            AddTopNotches(line);
                        }
                        else
                        {
                            var clone = (LineEntity)line.Clone();
                            clone.Reverse();
                            AddTopNotches(clone);
                        }
                        break;
                    case Side.Left:
                        if (line.A.Y > line.B.Y)
                        {
                            AddLeftNotches(line);
                        }
                        else
                        {
                            var clone = (LineEntity)line.Clone();
                            clone.Reverse();
                            AddLeftNotches(clone);
                        }
                        break;
                    case Side.Bottom:
                        if (line.B.X > line.A.X)
                        {
                            AddBottomNotches(line);
                        }
                        else
                        {
                            var clone = (LineEntity)line.Clone();
                            clone.Reverse();
                            AddBottomNotches(clone);
                        }
                        break;
                    case Side.Right:
                        if (line.B.Y > line.A.Y)
                        {
                            AddRightNotches(line);
                        }
                        else
                        {
                            var clone = (LineEntity)line.Clone();
                            clone.Reverse();
                            AddRightNotches(clone);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Each line is removed by matching its PersistentId against the current collection; a
            // line with no match is skipped.
            foreach (var lineEntity in toRemove)
            {
                var line = _entities.FirstOrDefault(e => lineEntity.PersistentId == e.PersistentId);

                if (line is null) continue;

                _entities.RemoveEntity(line);
            }
        }

        /// <summary>
        /// Converts a notch on a cell edge line into a percentage along the whole border, then
        /// divides by repetitions because the border spans that many cells. k is always measured
        /// from the line's start A, whatever the placement, and posDist adds the gap between the
        /// border's starting coordinate and A.
        /// </summary>
        private static double CalculatePercentageOnBorder(
            Position notchPosition,
            double lineLength,
            double lineStart,
            double boundsStart,
            double boundsSize,
            int repetitions)
        {
            //The notch and it's position.
            var k = (notchPosition.Placement == Placement.Start ? notchPosition.Distance / 100.0 : (100 - notchPosition.Distance) / 100.0) * lineLength;

            var posDist = k + Math.Abs(boundsStart - lineStart);

            var percentageOnBorder = (notchPosition.Placement == Placement.Start ? posDist / boundsSize : (boundsSize - posDist) / boundsSize) * 100;

            // Example on the top edge: a line from A.X 8 to B.X 2 has length 6, with boundsStart
            // Max.X 10, width 10 and 3 columns. Start 50% gives k 3, posDist 5, 50%, result 16.67.
            // End 25% gives k 4.5, posDist 6.5, 35%, result 11.67.
            return percentageOnBorder / repetitions;
        }

        /// <summary>
        /// For each cell i along the border, places the notch at percentageOnBorder plus i cell
        /// lengths in percent, and adds a discrete copy to the boundary template. Example: 16.67
        /// with 3 repetitions gives 16.67, 50 and 83.33.
        /// </summary>
        private static void AddPercentageNotches(
            Notch notch,
            DynamicEntityCollection edgeNotches,
            DynamicEntityCollection boundaryNotches,
            double percentageOnBorder,
            int repetitions,
            bool boundaryIsOppositeDirection)
        {
            foreach (var i in Enumerable.Range(0, repetitions))
            {
                var position = notch.Position.WithDistance(percentageOnBorder + i * (100.0 / repetitions));

                edgeNotches.Add(notch.WithPosition(position));

                // When the template runs opposite to this border, Start and End are swapped and
                // the side is flipped. This way the same distance names the same point and side on
                // the reversed template.
                if (boundaryIsOppositeDirection)
                {
                    position = position
                        .WithPlacement(notch.Position.Placement == Placement.Start ? Placement.End : Placement.Start)
                        .WithSide(Position.OtherSide(position.Side));
                }

                boundaryNotches.Add(notch.WithPosition(position).ForceDiscrete());
            }
        }

        /// <summary>
        /// Works like AddPercentageNotches but with lengths. The notch distance is shifted by the
        /// gap between the border's start and the line, then stepped by one cell size for each
        /// repetition.
        /// </summary>
        private static void AddNativeNotches(
            Notch notch,
            DynamicEntityCollection edgeNotches,
            DynamicEntityCollection boundaryNotches,
            double edgeToLineDistance,
            double boundsSize,
            int repetitions,
            bool boundaryIsOppositeDirection)
        {
            var basePoint = notch.Position.Distance + edgeToLineDistance;

            foreach (var r in Enumerable.Range(0, repetitions))
            {
                var position = notch.Position.WithDistance(basePoint + r * boundsSize);

                edgeNotches.Add(notch.WithPosition(position));

                if (boundaryIsOppositeDirection)
                {
                    position = position
                        .WithPlacement(notch.Position.Placement == Placement.Start ? Placement.End : Placement.Start)
                        .WithSide(Position.OtherSide(position.Side));
                }

                boundaryNotches.Add(notch.WithPosition(position).ForceDiscrete());
            }
        }

        /// <summary>
        /// Moves one top-edge line's notches onto _topBorder and _horizontalTemplate. The
        /// collections are seeded with the notches already there, so several lines on the same edge
        /// add up before the fields are replaced. Middle placements are first turned into Start,
        /// and Fractional notches are dropped.
        /// </summary>
        private void AddTopNotches(LineEntity line)
        {
            var edgeNotches = new DynamicEntityCollection(_topBorder.DynamicEntities);
            var boundaryNotches = new DynamicEntityCollection(_horizontalTemplate.DynamicEntities);

            var notches = line.DynamicEntities.Where(e => e is Notch).Cast<Notch>();

            foreach (var notch in notches)
            {
                switch (notch.Position.DistanceUnits)
                {
                    case DistanceUnits.Native:
                        var modifiedNotch = notch.Position.Placement == Placement.Middle
                            ? ConvertNativeMiddleToStart(line, notch)
                            : notch;

                        // Start distances count from the top border's start, which lines up with
                        // the cell's Max.X in the last column; End distances count from its end at
                        // Min.X. Example: width 10, 3 columns, A.X 8, Start 1 gives base 3 and
                        // distances 3, 13, 23, that is x 27, 17, 7.
                        var edgeToLineDistance = modifiedNotch.Position.Placement == Placement.Start
                            ? _patternBounds.Max.X - line.A.X
                            : line.B.X - _patternBounds.Min.X;

                        AddNativeNotches(
                            modifiedNotch,
                            edgeNotches,
                            boundaryNotches,
                            edgeToLineDistance,
                            _patternBounds.Width,
                            _columns,
                            true);
                        break;
                    case DistanceUnits.Percentage:

                        var percentNotch = notch.Position.Placement == Placement.Middle
                            ? ConvertPercentageMiddleToStart(notch)
                            : notch;

                        // boundsStart is Max.X because the top border runs from right to left.
                        var percentageOnBorder = CalculatePercentageOnBorder(
                                                        percentNotch.Position,
                                                        line.GetArcLength(),
                                                        line.A.X,
                                                        _patternBounds.Max.X,
                                                        _patternBounds.Width,
                                                        _columns);

                        AddPercentageNotches(
                            percentNotch,
                            edgeNotches,
                            boundaryNotches,
                            percentageOnBorder,
                            _columns,
                            true);
                        break;
                    case DistanceUnits.Fractional:
                        //This is done on purpose. We can place these anywhere, so we do not care about them.
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            _topBorder = _topBorder.With(dynamicEntities: edgeNotches.AsReadOnly());
            _horizontalTemplate = _horizontalTemplate.With(dynamicEntities: boundaryNotches.AsReadOnly());
        }

        /// <summary>
        /// Same as AddTopNotches but on the Y axis, using _rows and _verticalTemplate. No flip is
        /// needed because the left border and the vertical template both run downward.
        /// </summary>
        private void AddLeftNotches(LineEntity line)
        {
            var edgeNotches = new DynamicEntityCollection(_leftBorder.DynamicEntities);
            var boundaryNotches = new DynamicEntityCollection(_verticalTemplate.DynamicEntities);

            var notches = line.DynamicEntities.Where(e => e is Notch).Cast<Notch>();

            foreach (var notch in notches)
            {
                switch (notch.Position.DistanceUnits)
                {
                    case DistanceUnits.Native:
                        var modifiedNotch = notch.Position.Placement == Placement.Middle
                            ? ConvertNativeMiddleToStart(line, notch)
                            : notch;

                        // The left border starts at the array's top, which lines up with the
                        // cell's Max.Y in the top row; its end is at Min.Y.
                        var edgeToLineDistance = modifiedNotch.Position.Placement == Placement.Start
                            ? _patternBounds.Max.Y - line.A.Y
                            : line.B.Y - _patternBounds.Min.Y;

                        AddNativeNotches(
                            modifiedNotch,
                            edgeNotches,
                            boundaryNotches,
                            edgeToLineDistance,
                            _patternBounds.Height,
                            _rows,
                            false);
                        break;
                    case DistanceUnits.Percentage:

                        var percentNotch = notch.Position.Placement == Placement.Middle
                            ? ConvertPercentageMiddleToStart(notch)
                            : notch;

                        var percentageOnBorder = CalculatePercentageOnBorder(
                                                        percentNotch.Position,
                                                        line.GetArcLength(),
                                                        line.A.Y,
                                                        _patternBounds.Max.Y,
                                                        _patternBounds.Height,
                                                        _rows);

                        AddPercentageNotches(
                            percentNotch,
                            edgeNotches,
                            boundaryNotches,
                            percentageOnBorder,
                            _rows,
                            false);
                        break;
                    case DistanceUnits.Fractional:
                        //This is done on purpose. We can place these anywhere, so we do not care about them.
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            _leftBorder = _leftBorder.With(dynamicEntities: edgeNotches.AsReadOnly());
            _verticalTemplate = _verticalTemplate.With(dynamicEntities: boundaryNotches.AsReadOnly());
        }
        
        /// <summary>
        /// Same as AddTopNotches but for the bottom edge. No flip is needed because the bottom
        /// border and the horizontal template both run left to right.
        /// </summary>
        private void AddBottomNotches(LineEntity line)
        {
            var edgeNotches = new DynamicEntityCollection(_bottomBorder.DynamicEntities);
            var boundaryNotches = new DynamicEntityCollection(_horizontalTemplate.DynamicEntities);

            var notches = line.DynamicEntities.Where(e => e is Notch).Cast<Notch>();

            foreach (var notch in notches)
            {
                switch (notch.Position.DistanceUnits)
                {
                    case DistanceUnits.Native:
                        var modifiedNotch = notch.Position.Placement == Placement.Middle
                            ? ConvertNativeMiddleToStart(line, notch)
                            : notch;

                        // The bottom border starts at Min.X in the first column and ends at the
                        // last column's right edge, which lines up with the cell's Max.X.
                        var edgeToLineDistance = modifiedNotch.Position.Placement == Placement.Start
                            ? line.A.X - _patternBounds.Min.X
                            : _patternBounds.Max.X - line.B.X;

                        AddNativeNotches(
                            modifiedNotch,
                            edgeNotches,
                            boundaryNotches,
                            edgeToLineDistance,
                            _patternBounds.Width,
                            _columns,
                            false);
                        break;
                    case DistanceUnits.Percentage:

                        var percentNotch = notch.Position.Placement == Placement.Middle
                            ? ConvertPercentageMiddleToStart(notch)
                            : notch;

                        var percentageOnBorder = CalculatePercentageOnBorder(
                                                        percentNotch.Position,
                                                        line.GetArcLength(),
                                                        line.A.X,
                                                        _patternBounds.Min.X,
                                                        _patternBounds.Width,
                                                        _columns);

                        AddPercentageNotches(
                            percentNotch,
                            edgeNotches,
                            boundaryNotches,
                            percentageOnBorder,
                            _columns,
                            false);
                        break;
                    case DistanceUnits.Fractional:
                        //This is done on purpose. We can place these anywhere, so we do not care about them.
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            _bottomBorder = _bottomBorder.With(dynamicEntities: edgeNotches.AsReadOnly());
            _horizontalTemplate = _horizontalTemplate.With(dynamicEntities: boundaryNotches.AsReadOnly());
        }

        /// <summary>
        /// A Native middle offset becomes a Start distance by adding half the line length. Example:
        /// length 6 with middle distance 1 gives Start distance 4.
        /// </summary>
        private static Notch ConvertNativeMiddleToStart(LineEntity line, Notch notch)
        {
            var distance = line.GetArcLength() / 2.0 + notch.Position.Distance;

            var position = notch.Position.WithDistance(distance).WithPlacement(Placement.Start);

            return notch.WithPosition(position);
        }

        /// <summary>
        /// A percentage middle offset becomes a Start percentage by adding 50. Example: middle 10
        /// gives Start 60.
        /// </summary>
        private static Notch ConvertPercentageMiddleToStart(Notch notch)
        {
            var distance = notch.Position.Distance + 50.0;

            var position = notch.Position.WithDistance(distance).WithPlacement(Placement.Start);

            return notch.WithPosition(position);
        }

        /// <summary>
        /// Same as AddLeftNotches but for the right edge. The right border runs upward against the
        /// downward template, so the template copies are flipped.
        /// </summary>
        private void AddRightNotches(LineEntity line)
        {
            var edgeNotches = new DynamicEntityCollection(_rightBorder.DynamicEntities);
            var boundaryNotches = new DynamicEntityCollection(_verticalTemplate.DynamicEntities);

            var notches = line.DynamicEntities.Where(e => e is Notch).Cast<Notch>();

            foreach (var notch in notches)
            {
                switch (notch.Position.DistanceUnits)
                {
                    case DistanceUnits.Native:
                        var modifiedNotch = notch.Position.Placement == Placement.Middle
                            ? ConvertNativeMiddleToStart(line, notch)
                            : notch;

                        // The right border starts at Min.Y in the bottom row and ends at the
                        // array's top, which lines up with the cell's Max.Y in the top row.
                        var edgeToLineDistance = modifiedNotch.Position.Placement == Placement.Start
                            ? line.A.Y - _patternBounds.Min.Y
                            : _patternBounds.Max.Y - line.B.Y;

                        AddNativeNotches(
                            modifiedNotch,
                            edgeNotches,
                            boundaryNotches,
                            edgeToLineDistance,
                            _patternBounds.Height,
                            _rows,
                            true);
                        break;
                    case DistanceUnits.Percentage:

                        var percentNotch = notch.Position.Placement == Placement.Middle
                            ? ConvertPercentageMiddleToStart(notch)
                            : notch;

                        var percentageOnBorder = CalculatePercentageOnBorder(
                                                        percentNotch.Position,
                                                        line.GetArcLength(),
                                                        line.A.Y,
                                                        _patternBounds.Min.Y,
                                                        _patternBounds.Height,
                                                        _rows);

                        AddPercentageNotches(
                            percentNotch,
                            edgeNotches,
                            boundaryNotches,
                            percentageOnBorder,
                            _rows,
                            true);
                        break;
                    case DistanceUnits.Fractional:
                        //This is done on purpose. We can place these anywhere, so we do not care about them.
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            _rightBorder = _rightBorder.With(dynamicEntities: edgeNotches.AsReadOnly());
            _verticalTemplate = _verticalTemplate.With(dynamicEntities: boundaryNotches.AsReadOnly());
        }

        /// <summary>
        /// Adds translated copies of the cell for every grid position except (0, 0), which the cell
        /// already fills. That makes rows * columns - 1 copies, for example 5 for 3 columns and 2
        /// rows. Copies are gathered separately and added after the loops, so each translation
        /// reads only the original cell and copies are never copied again.
        /// </summary>
        private void DuplicatePatternEntities()
        {
            var newEntities = new EntityCollection();

            foreach (var column in Enumerable.Range(0, _columns))
            foreach (var row in Enumerable.Range(0, _rows))
            {
                if (row == 0 && column == 0)
                    continue;

                var rightShift = _patternBounds.Width * column;
                var topShift = _patternBounds.Height * row;

                var transform = new Transform2d();
                transform.Translate(rightShift, topShift);

                var newInnerEntities = _entities.GetTransformedEntities(transform);

                newEntities.AddRange(newInnerEntities);
            }

            _entities.AddRange(newEntities);
        }

        /// <summary>
        /// Returns the segment between the two endpoints that are farthest apart among the four,
        /// which spans both lines when they are collinear. Example: (0,0)-(5,0) and (5,0)-(10,0)
        /// give (0,0)-(10,0). On a tie, the first pair found wins.
        /// </summary>
        private static Line2d Combine(Line2d line1, Line2d line2)
        {
            var points = new[] { line1.A, line1.B, line2.A, line2.B };

            var combined = points.SelectMany(point1 => points, (point1, point2) => new {Point1 = point1, Point2 = point2})
                .Select(a2 => new {Distance = a2.Point1.DistanceTo(a2.Point2), a2.Point1, a2.Point2})
                .OrderByDescending(a2 => a2.Distance)
                .Select(a2 => new Line2d(a2.Point1, a2.Point2))
                .First();

            return combined;
        }

        /// <summary>
        /// For each line in a snapshot of all lines, gathers the lines still available that are on
        /// the same layer and collinear, within 0.001, with a line already gathered. Lines that
        /// line1.References reports are skipped. A group of two or more is replaced by one line
        /// spanning the group's extremes and carrying its notches.
        /// </summary>
        private void CombineParallelConnectedLines()
        {
            var initialLines = _entities.OfType<LineEntity>().ToArray();

            var availableLines = initialLines.ToList();

            var processedLines = new List<LineEntity>();

            foreach (var line1 in initialLines)
            {
                processedLines.Add(line1);

                foreach (var line2 in availableLines)
                {
                    // The group grows during the scan, so a line that is collinear only with an
                    // earlier match still joins, provided it comes after that match in
                    // availableLines.
                    if (line1.References(line2) ||
                        !processedLines.Any(e => e.Layer == line2.Layer &&
                                                 e.Geometry.IsParallel(line2.Geometry, 0.001, out var collinear) &&
                                                 collinear)) continue;

                    processedLines.Add(line2);
                }

                if (processedLines.Count > 1)
                {
                    //Remove them all from the array.
                    //Create a new line from the extreme points.
                    var firstLine = processedLines[0];

                    // Merged lines also leave availableLines, so later groups cannot take them
                    // again.
                    _entities.Remove(firstLine);
                    availableLines.Remove(firstLine);

                    foreach (var lineX in processedLines.Skip(1))
                    {
                        firstLine = firstLine.WithGeometry(Combine(firstLine.Geometry, lineX.Geometry));

                        _entities.Remove(lineX);
                        availableLines.Remove(lineX);
                    }

                    //Apply the notches.
                    //Add the line.
                    var dynamicEntities = new DynamicEntityCollection(firstLine.GetUpdatedNotchesFromDynamicEntities(processedLines));

                    firstLine = firstLine.With(dynamicEntities: dynamicEntities.AsReadOnly());

                    _entities.Add(firstLine);
                }

                // Cleared so the next line1 starts a new group.
                processedLines.Clear();
            }
        }

        /// <summary>
        /// Interior joins start at index 1, because index 0 would lie on the left or bottom border.
        /// Example: 3 columns of width 10 from Min.X 0 put vertical joins at x 10 and 20. The four
        /// borders are added last.
        /// </summary>
        private void AddBoundaries()
        {
            for (var i = 1; i < _columns; i++)
            {
                var transform = new Transform2d();
                transform.Translate(_patternBounds.Width * i, 0);

                _entities.AddRange(_verticalTemplate.GetTransformedEntities(transform));
            }

            for (var i = 1; i < _rows; i++)
            {
                var transform = new Transform2d();
                transform.Translate(0, _patternBounds.Height * i);

                _entities.AddRange(_horizontalTemplate.GetTransformedEntities(transform));
            }

            _entities.AddRange(new[] {_topBorder, _leftBorder, _bottomBorder, _rightBorder});
        }
    }
}
