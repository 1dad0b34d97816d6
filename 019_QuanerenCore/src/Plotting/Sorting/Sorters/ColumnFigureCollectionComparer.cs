/*
 * Compares two figure collections by their bounds. Y decides unless the two values are within 0.1,
 * and then X decides. Each axis reads the minimum for Ascending and the maximum for Descending,
 * and Descending reverses the sign of the result.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Plotting.Sorting.Collections;

namespace Quaneren.Core.Plotting.Sorting.Sorters
{

    /// <summary>
    /// Orders figure collections row first, by Y, and then by X within a row, using a 0.1 tolerance
    /// on Y only. Equal X values within a row compare as 0.
    /// </summary>
    public class ColumnFigureCollectionComparer : IComparer<FigureCollection>
    {
        private readonly HorizontalOrder _horizontalOrder;
        private readonly VerticalOrder _verticalOrder;
        private bool _allowFigureReversal;

        public ColumnFigureCollectionComparer(HorizontalOrder horizontalOrder, VerticalOrder verticalOrder,
                                                bool allowFigureReversal)
        {
            // The reversal flag is stored here, but Compare does not read it.
            _allowFigureReversal = allowFigureReversal;
            _horizontalOrder = horizontalOrder;
            _verticalOrder = verticalOrder;
        }

        public int Compare(FigureCollection a, FigureCollection b)
        {
            // The same instance compares equal without reading any bounds.
            if (ReferenceEquals(a, b)) return 0;

            var aVal = 0.0;
            var bVal = 0.0;


            if (_verticalOrder == VerticalOrder.Ascending)
            {
                aVal = a.GetBounds().Min.Y;
                bVal = b.GetBounds().Min.Y;
            }

            else
            {
                aVal = a.GetBounds().Max.Y;
                bVal = b.GetBounds().Max.Y;
            }

            // The test is strictly greater than 0.1, so a Y gap of exactly 0.1 falls through to X.
            // For example, Descending with maximum Y values of 4 and 7 returns 1, which puts the
            // higher collection first.
            if (Math.Abs(aVal - bVal) > .1)
            {
                if (_verticalOrder == VerticalOrder.Ascending)
                    return aVal < bVal ? -1 : 1;
                else
                    return aVal < bVal ? 1 : -1;
            }


            // This point is reached only when the Y values are within 0.1 of each other, so the
            // collections count as one row.
            if (_horizontalOrder == HorizontalOrder.Ascending)
            {
                aVal = a.GetBounds().Min.X;
                bVal = b.GetBounds().Min.X;
            }

            else
            {
                aVal = a.GetBounds().Max.X;
                bVal = b.GetBounds().Max.X;
            }

            // No tolerance here: only exactly equal X values give 0.
            if (_horizontalOrder == HorizontalOrder.Ascending)
                return aVal.CompareTo(bVal);
            else
                return bVal.CompareTo(aVal);
        }
    }
}
