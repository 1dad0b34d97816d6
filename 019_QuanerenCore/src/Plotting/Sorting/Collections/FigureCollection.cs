using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting.Sorting.Extensions;

namespace Quaneren.Core.Plotting.Sorting.Collections
{
    public class FigureCollection : PatternElements<Figure>
    {
        public SortState State { get; }

        /// <summary>
        /// New collections start as Unsorted unless a state is given.
        /// </summary>
        public FigureCollection(PlotPatternInfo patternInfo) : this(patternInfo, new List<Figure>(),
            SortState.Unsorted)
        {
        }

        public FigureCollection(PlotPatternInfo patternInfo, IEnumerable<Figure> figures) : this(patternInfo,
            figures, SortState.Unsorted)
        {
        }

        public FigureCollection(PlotPatternInfo patternInfo, params Figure[] figures) : this(patternInfo, figures,
            SortState.Unsorted)
        {
        }

        public FigureCollection(PlotPatternInfo patternInfo, IEnumerable<Figure> figures, SortState state)
            : base(patternInfo, new List<Figure>(figures))
        {
            State = state;
        }

        public enum SortState
        {
            Sorted,
            Unsorted
        }

        /// <summary>
        /// Cached bounds. They are computed on the first call and not reset if the list changes
        /// afterwards.
        /// </summary>
        private RectangularBounds _mm;

        public double GetLeftmost()
        {
            return GetBounds().Min.X;
        }

        public double GetRightmost()
        {
            return GetBounds().Max.X;
        }

        public RectangularBounds GetBounds()
        {
            return _mm ?? (_mm = new RectangularBounds(this.Select(a => a.GetBounds())));
        }

        /// <summary>
        /// Sorts the figures in this collection inside-out (if there's internals)
        /// </summary>
        /// <param name="sortingOptions"></param>
        /// <returns>a sorted figure collection</returns>
        public FigureCollection NestInsideOut(SortingOptions sortingOptions)
        {
            List<Figure> figdata2 = new List<Figure>();

            // Zero-area figures come first after the ascending sort, and i2 counts them.
            IEnumerable<Figure> sortedFigures = SortByAreaAscending(this);
            int i2 = Enumerable.TakeWhile(sortedFigures.Select(figure => figure.GetArea()),
                figureArea => figureArea.Equals(0)).Count();
            // If every figure has zero area there is nothing to nest, and the same instance is
            // returned.
            if (i2 >= Count)
            {
                return this;
            }

            // The first pass moves only the zero-area figures into their containers. It searches
            // from i2, because a zero-area figure cannot contain anything.
            sortedFigures = SortInsideOut(sortedFigures, 0, i2, i2, sortingOptions);

            // The count is taken again because the first pass removed the zero-area figures it
            // nested.
            i2 = Enumerable.TakeWhile(sortedFigures.Select(figure => figure.GetArea()),
                figureArea => figureArea.Equals(0)).Count();
            // The second pass nests the figures that have area. Count is the original length, and
            // SortInsideOut also stops at the current size.
            sortedFigures = SortInsideOut(sortedFigures, i2, Count, i2, sortingOptions);

            foreach (Figure fig in sortedFigures)
            {
                // Internals are sorted recursively, so each nesting level is ordered inside-out.
                if (fig.HasInternals)
                {
                    FigureCollection sortedInternals =
                        fig.Internals.NestInsideOut(sortingOptions);
                    figdata2.Add(fig.WithInternals(sortedInternals));
                }
                else
                {
                    figdata2.Add(fig);
                }
            }

            return new FigureCollection(PatternInfo, figdata2);
        }

        /// <summary>
        /// Perform an inside-out sort
        /// </summary>
        /// <param name="figures">The figures to be considered</param>
        /// <param name="startIndex">First inclusive index to be sorted</param>
        /// <param name="endIndex">Last exclusive index to be sorted</param>
        /// <param name="closedStartIndex">First index to be considered when looking for the outside of a figure</param>
        /// <param name="sortingOptions">Options that dictate sorting behavior</param>
        /// <returns>A resorted List containing the same figures</returns>
        private static IEnumerable<Figure> SortInsideOut(IEnumerable<Figure> figures, int startIndex, int endIndex,
            int closedStartIndex,
            SortingOptions sortingOptions)
        {
            // The strategy for this sort, is to consider two figures as a set, the "inside" (i) would be the figure with the smaller area
            // and the "outside" (o) would be the figure with the larger area in any given set. We iterate through the a list of figures, 
            // and seek to find a match for the "inside" (i). To do this, we move along the beginning of the list, every time we encounter a figure whose perimeter
            // encapsulates some point on the current figure (i) the current figure (i) is moved inside the other figure (o).
            //
            // The limitation here is that as we move the inside (i) figure, ITS internal might also have things inside of it (or them),
            // which ends up causing really, really bad edge cases that result in us being off by one (or more), or worst case, encountering an infinite loop.
            //
            // For this reason, we "pseudosort" our figures before we start attempting the regular inside-out sort. The pseudosort finds the beginnings and ends
            // of **series** of zero area figures, and runs the inside-out sort from there. 

            List<Figure> figs = new List<Figure>(figures);
            int size = figs.Count;

            for (int i = startIndex; i < endIndex && i < size; i++)
            {
                Figure t = figs[i];

                // Iterate through all of the figures from closedStartIndex on
                for (int j = closedStartIndex; j < size; j++)
                {
                    if (j == i)
                    {
                        continue;
                    }

                    Figure t2 = figs[j];

                    // Only figures with the same EntityOrderNumber may contain each other.
                    if (t2.EntityOrderNumber != t.EntityOrderNumber)
                    {
                        continue;
                    }

                    if (t.IsContainedBy(t2, sortingOptions))
                    {
                        // Figures are processed smallest first, so an inner figure is moved into
                        // its container before that container is checked itself.
                        figs[j] = t2.WithAdditionalInternals(t);
                        // After removing index i, later items shift down by one. Decrementing i
                        // and size visits the shifted item next, and closedStartIndex must shift
                        // too when it lies after i.
                        figs.RemoveAt(i);

                        if (i < closedStartIndex)
                        {
                            closedStartIndex--;
                        }

                        i--;
                        size--;

                        break;
                    }
                }
            }

            return figs;
        }


        /// <summary>
        /// Sort the list from smallest to largest by area
        /// </summary>
        /// <param name="figs">The figures to be sorted</param>
        /// <returns></returns>
        public static List<Figure> SortByAreaAscending(IEnumerable<Figure> figs)
        {
            List<Figure> l = new List<Figure>(figs);
            // Stable equality handling is not guaranteed: List.Sort is unstable, so figures of
            // equal area may change order.
            l.Sort((a, b) => a.GetArea() < b.GetArea() ? -1 : (a.GetArea() > b.GetArea() ? 1 : 0));
            return l;
        }
    }
}
