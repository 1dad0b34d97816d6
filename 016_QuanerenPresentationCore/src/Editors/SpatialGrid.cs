/*
 * Indexes items by their rectangular bounds so that a point or region maps to the few items near
 * it. The element constructor inflates the bounds, puts every item in one root cell and hands any
 * cell over the per-cell limit to SpatialCell.Subdivide. The nested-grid constructor lays out 2 by
 * 2 cells and splits them the same way, stopping on the count, the minimum size or a 500 ms
 * budget. Nested grids read the bounds function, minimum size and limit from the top grid. The
 * builder constructor instead makes a flat grid filled through Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using System.Windows;

namespace Quaneren.Presentation.Core.Editors
{
    public class SpatialGrid<T>
    {
        /// <summary>
        /// Null on the top grid; nested grids keep the top grid here and read their settings
        /// through it.
        /// </summary>
        private readonly SpatialGrid<T> _root;
        private readonly SpatialCell<T>[,] _cells;
        private readonly CancellationToken _cancellationToken;

        private readonly Func<T, RectangularBounds> _elementBoundsFunction;

        /// <summary>
        /// The elements constructor starts a timer of this length; once it fires, Subdivide returns
        /// early and the remaining cells stay unsplit.
        /// </summary>
        private const int MaximumMillisecondsSubdividing = 500;
        private const double BoundsInflation = 0.1;
        public const int SubdivideRowCount = 2;
        public const int SubdivideColumnCount = 2;

        /// <summary>
        /// One empty cell over the unit square, with no element bounds function and no subdivision.
        /// </summary>
        public SpatialGrid()
        {
            _cells = new SpatialCell<T>[Rows, Columns];
            _cells[0, 0] = new SpatialCell<T>(this, 0, 0);
            Bounds = RectangularBounds.UnitSquare;
        }

        public SpatialGrid(RectangularBounds bounds, IList<T> elements, Func<T, RectangularBounds> elementBoundsFunction, Size minimumCellSize, int maximumElementsPerCell = 10)
        {
            Bounds = InflateBounds(bounds ?? throw new ArgumentNullException(nameof(bounds)));
            _elementBoundsFunction = elementBoundsFunction ?? throw new ArgumentNullException(nameof(elementBoundsFunction));

            // A zero width or height could never stop subdivision by size, since no cell is
            // narrower than zero.
            if (minimumCellSize.Width == 0 || minimumCellSize.Height == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(minimumCellSize));
            }

            if (maximumElementsPerCell < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(maximumElementsPerCell));
            }

            _minimumCellSize = minimumCellSize;
            _maximumElementsPerCell = maximumElementsPerCell;

            _cells = new SpatialCell<T>[Rows, Columns];
            // The root grid has a single cell, so all elements go in without any bounds test.
            _cells[0, 0] = new SpatialCell<T>(this, 0, 0, elements);

            // The token cancels 500 ms after this line and is passed down to every nested grid by
            // Subdivide.
            _cancellationToken = new CancellationTokenSource(MaximumMillisecondsSubdividing).Token;

            Subdivide(_cells[0, 0]);
        }

        /// <summary>
        /// A flat grid of the builder's rows and columns over its bounds; the builder places the
        /// items with <see cref="Add"/>.
        /// </summary>
        public SpatialGrid(SpatialGridBuilder builder)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            Bounds = builder.Bounds;
            Rows = builder.Rows;
            Columns = builder.Columns;

            _cells = new SpatialCell<T>[Rows, Columns];
            for (var i = 0; i < Rows; i++)
            {
                for (var j = 0; j < Columns; j++)
                {
                    _cells[i, j] = new SpatialCell<T>(this, i, j);
                }
            }
        }

        /// <summary>
        /// Adds the item to every cell of the row and column ranges, both ends included.
        /// </summary>
        public void Add(int minimumRow, int maximumRow, int minimumColumn, int maximumColumn, T item)
        {
            // No range check is made here; indices outside the grid make the array access throw
            // IndexOutOfRangeException.
            for (var i = minimumRow; i <= maximumRow; i++)
            {
                for (var j = minimumColumn; j <= maximumColumn; j++)
                {
                    _cells[i, j].Add(item);
                }
            }
        }

        public SpatialGrid(SpatialGrid<T> root, int depth, RectangularBounds bounds, List<T> elements, CancellationToken cancellationToken)
        {
            _root = root ?? throw new ArgumentNullException(nameof(root));

            // Depth 1 belongs to the top grid, so nested grids start at 2.
            if (depth < 2)
            {
                throw new ArgumentOutOfRangeException(nameof(depth));
            }

            Depth = depth;

            Bounds = bounds ?? throw new ArgumentNullException(nameof(bounds));

            Rows = SubdivideRowCount;
            Columns = SubdivideColumnCount;

            _cells = new SpatialCell<T>[Rows, Columns];
            for (var i = 0; i < Rows; i++)
            {
                for (var j = 0; j < Columns; j++)
                {
                    _cells[i, j] = new SpatialCell<T>(this, i, j);
                }
            }

            // An element whose inflated bounds cross cell borders is added to each cell it
            // overlaps.
            foreach (var element in elements)
            {
                AddElementToCells(element);
            }

            // When the budget has run out, the cells keep their elements but none is split
            // further.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            _cancellationToken = cancellationToken;

            var cells = _cells.Cast<SpatialCell<T>>();

            // Parallel work is used only near the top of the tree: with 4 cells and 8 processors,
            // depth 2 gives floor(4 / 8) = 0 and runs in parallel, while depth 4 gives floor(64 /
            // 8) = 8 and runs one cell at a time.
            double averageSubdividesPerTask = Math.Floor(Math.Pow(CellCount, Depth - 1) / Environment.ProcessorCount);
            if (averageSubdividesPerTask <= 2)
            {
                Parallel.ForEach(cells, Subdivide);
            }
            else
            {
                cells.ForEach(Subdivide);
            }
        }

        public RectangularBounds Bounds { get; }

        /// <summary>
        /// Nested grids hold no function of their own and fall back to the top grid's.
        /// </summary>
        public Func<T, RectangularBounds> ElementBoundsFunction => _elementBoundsFunction ?? _root.ElementBoundsFunction;

        /// <summary>
        /// Nested grids report the top grid's value; the top grid reports its own field, whose
        /// default is 1 by 1.
        /// </summary>
        public Size MinimumCellSize => _root?.MinimumCellSize ?? _minimumCellSize;
        private readonly Size _minimumCellSize = new Size(1, 1);

        public int MaximumElementsPerCell => _root?.MaximumElementsPerCell ?? _maximumElementsPerCell;
        private readonly int _maximumElementsPerCell = 10;

        public int Rows { get; } = 1;
        public int Columns { get; } = 1;

        public int CellCount => Rows * Columns;

        public double CellWidth => Bounds.Width / Columns;
        public double CellHeight => Bounds.Height / Rows;

        public int Depth { get; } = 1;

        /// <summary>
        /// A flat box first gets thickness from 10% of its nonzero side, for example 1 for a width
        /// of 10, before the whole box grows by the fraction.
        /// </summary>
        private static RectangularBounds InflateBounds(RectangularBounds bounds)
        {
            var b = bounds;
            if (b.IsLineBounds)
            {
                var d = bounds.Width > 0 ? bounds.Width * BoundsInflation : bounds.Height * BoundsInflation;
                b = b.InflateZeroDimension(d);
            }

            return b.InflateByFraction(BoundsInflation);
        }

        private void AddElementToCells(T element)
        {
            var b = InflateBounds(ElementBoundsFunction(element));

            // Each index is the floor of the offset over the cell size; with origin 0, cell height
            // 5 and an element spanning y 3 to 12 that gives rows 0 to 2, and MinMax then applies
            // the limits 0 and Rows - 1.
            int minY = ((int)Math.Floor((b.Min.Y - Bounds.Min.Y) / CellHeight)).MinMax(0, Rows - 1);
            int maxY = ((int)Math.Floor((b.Max.Y - Bounds.Min.Y) / CellHeight)).MinMax(0, Rows - 1);
            int minX = ((int)Math.Floor((b.Min.X - Bounds.Min.X) / CellWidth)).MinMax(0, Columns - 1);
            int maxX = ((int)Math.Floor((b.Max.X - Bounds.Min.X) / CellWidth)).MinMax(0, Columns - 1);

            for (var i = minY; i <= maxY; i++)
            {
                for (var j = minX; j <= maxX; j++)
                {
                    _cells[i, j].Add(element);
                }
            }
        }

        private void Subdivide(SpatialCell<T> cell)
        {
            // A cell at or under the limit, or any cell after the budget ran out, stays a leaf.
            if (cell.Count <= MaximumElementsPerCell || _cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Column sets X and row sets Y, giving the cell's own rectangle inside this grid.
            var bounds = new RectangularBounds(new[]
                                               {
                                                   new Point2d(Bounds.Min.X + (CellWidth * cell.Column),
                                                               Bounds.Min.Y + (CellHeight * cell.Row)),
                                                   new Point2d(Bounds.Min.X + (CellWidth * (cell.Column + 1)),
                                                               Bounds.Min.Y + (CellHeight * (cell.Row + 1)))
                                               });

            // Cells below the minimum size in either direction are not split; with a minimum of 1
            // by 1, a cell 0.8 wide stays whole.
            if (bounds.Width < MinimumCellSize.Width || bounds.Height < MinimumCellSize.Height)
            {
                return;
            }

            // Passing _root ?? this keeps every level pointing at the top grid, and the shared
            // token carries the time budget down.
            cell.Subdivide(_root ?? this, Depth, bounds, _cancellationToken);
        }

        public SpatialCell<T> GetCell(Point2d point)
        {
            if (!Bounds.Contains(point))
            {
                return null;
            }

            var p = point - Bounds.Min;
            // A zero cell size maps to index 0 instead of dividing by a zero size.
            int row = CellHeight > 0 ? (int)Math.Floor(p.Y / CellHeight) : 0;
            int column = CellWidth > 0 ? (int)Math.Floor(p.X / CellWidth) : 0;

            // A point on the maximum edge would give index Rows or Columns, which this rejects.
            if (row < 0 || row > Rows - 1 || column < 0 || column > Columns - 1)
            {
                return null;
            }

            var cell = _cells[row, column];
            // When the cell has a nested grid the search continues there, falling back to this
            // cell if that grid returns null.
            return cell.SpatialGrid?.GetCell(point) ?? cell;
        }

        /// <summary>
        /// The cell at the row and column of this grid, or null outside it.
        /// </summary>
        public SpatialCell<T> GetCell(int row, int column)
        {
            if (row < 0 || row > Rows - 1 || column < 0 || column > Columns - 1)
            {
                return null;
            }

            return _cells[row, column];
        }

        public IEnumerable<T> GetElementsInBounds(RectangularBounds bounds)
        {
            // Only grid bounds are tested, not each cell, so the result can hold items outside the
            // region; Distinct drops items that sit in several cells.
            return AllGrids.Where(g => g.Bounds.Intersects(bounds)).SelectMany(g => g.Cells).SelectMany(c => c).Distinct();
        }

        public IEnumerable<SpatialGrid<T>> AllGrids
        {
            get
            {
                // Yields this grid first, then each nested grid depth first, lazily on each
                // enumeration.
                yield return this;

                foreach (var c in _cells)
                {
                    if (c.SpatialGrid == null)
                    {
                        continue;
                    }

                    foreach (var g in c.SpatialGrid.AllGrids)
                    {
                        yield return g;
                    }
                }
            }
        }

        public IEnumerable<SpatialCell<T>> Cells => _cells.Cast<SpatialCell<T>>();

        public int MaximumDepth
        {
            get
            {
                return AllGrids.Any() ? AllGrids.Max(g => g.Depth) : 1;
            }
        }
    }
}
