/*
 * Orders two pattern groupings by the bounding rectangle of all the figure collections in each
 * one. Each axis reads the rectangle's minimum for Ascending or its maximum for Descending and
 * gives -1, 0 or 1, where a difference under 0.1 counts as 0. The Y and X results are then
 * combined into one answer.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting.Sorting.Collections;

namespace Quaneren.Core.Plotting.Sorting.Sorters
{
    public class ColumnCopyComponentComparer : IComparer<PatternGroupingList<Figure>>
    {
        private readonly HorizontalOrder _horizontalOrder;
        private readonly VerticalOrder _verticalOrder;
        /// <summary>
        /// A grouping compared with itself returns 0 before any bounds are built.
        /// </summary>
        public int Compare(PatternGroupingList<Figure> a, PatternGroupingList<Figure> b)
        {
            if (ReferenceEquals(a, b)) return 0;


            // One rectangle per grouping grows to cover the bounds of every figure collection it
            // holds.
            var aBounds = new RectangleBuilder();
            var bBounds = new RectangleBuilder();
            foreach (FigureCollection figures in a) aBounds.Include((IEnumerable<Point2d>)figures.GetBounds());
            var aRec = aBounds.GetBounds();
            foreach (FigureCollection figures in b) bBounds.Include((IEnumerable<Point2d>)figures.GetBounds());
            var bRec = bBounds.GetBounds();

            var aVal = 0.0;
            var bVal = 0.0;


            if (_verticalOrder == VerticalOrder.Ascending)
            {
                aVal = aRec.Min.Y;
                bVal = bRec.Min.Y;
            }

            else
            {
                aVal = aRec.Max.Y;
                bVal = bRec.Max.Y;
            }

            // The raw Y gap is kept so it can be weighed against the X gap when the two axes
            // disagree.
            var yDif = Math.Abs(bVal - aVal);

            var flipY = 0;
            // Ascending compares the minimum, Descending the maximum. For example, Ascending
            // with Y values of 2 and 5 gives -1.
            if (yDif < .1) flipY = 0;
            else if (_verticalOrder == VerticalOrder.Ascending) flipY = aVal < bVal ? -1 : 1;
            else flipY = aVal < bVal ? 1 : -1;


            if (_horizontalOrder == HorizontalOrder.Ascending)
            {
                aVal = aRec.Min.X;
                bVal = bRec.Min.X;
            }

            else
            {
                aVal = aRec.Max.X;
                bVal = bRec.Max.X;
            }

            var xDif = Math.Abs(bVal - aVal);
            var flipX = 0;
            if (xDif < .1) flipX = 0;
            else if (_horizontalOrder == HorizontalOrder.Ascending) flipX = aVal < bVal ? -1 : 1;
            else flipX = aVal < bVal ? 1 : -1;


            // When the axes disagree, a zero axis defers to the other one, and otherwise the axis
            // with the larger gap wins. For example, flipY = -1 with yDif 0.5 and flipX = 1 with
            // xDif 3 returns 1.
            if (flipX != flipY)
            {
                if (flipX == 0) return flipY;
                if (flipY == 0) return flipX;
                if (yDif > xDif) return flipY;
                return flipX;
            }
            // Here both axes agree, including when both are 0, so two groupings within 0.1 on both
            // axes compare equal.
            return
                flipY
                ;
        }

        public ColumnCopyComponentComparer(HorizontalOrder horizontalOrder, VerticalOrder verticalOrder)
        {
            _horizontalOrder = horizontalOrder;
            _verticalOrder = verticalOrder;
        }
    }

}
