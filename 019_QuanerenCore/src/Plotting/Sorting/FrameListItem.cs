using Quaneren.Core.Geometry;
using System;
using System.Collections.Generic;

namespace Quaneren.Core.Plotting.Sorting
{
    /// <summary>
    /// A single frame in a FrameList. It holds its table passes, the frame bounds and the start
    /// point.
    /// </summary>
    public class FrameListItem<T> : IProcessTreeRoot<T>, INode
    {
        public FrameListItem(TablePasses<T> source, SortingOptions sortingOptions, RectangularBounds bounds,
            Point2d startPoint)
        {
            TablePasses = source;
            SortingOptions = sortingOptions;
            Bounds = bounds;
            StartPoint = startPoint;
        }


        /// <summary>
        /// A readonly field, not a property, so callers reach the passes directly.
        /// </summary>
        public readonly TablePasses<T> TablePasses;
        public RectangularBounds Bounds { get; }
        public Point2d StartPoint { get; }

        public PassOptions TablePassOptions
        {
            get { return PassOptions.PauseOnComplete; }
        }

        public SortingOptions SortingOptions { get; }

        public IEnumerable<T> Leaves
        {
            get { return TablePasses.Leaves; }
        }

        public IEnumerable<PatternElements<T>> CopyFragments
        {
            get { return TablePasses.CopyFragments; }
        }


        /// <summary>
        /// The transformed passes are wrapped again in a new TablePasses with the old sorting
        /// options. The TablePasses constructor calls ToList on its source, so a null cast result
        /// would throw here.
        /// </summary>
        public IProcessTreeRoot<TK> Transform<TK>(Func<T, TK> transform)
        {
            // We need to explicitly cast the result of Transform to get around invariance issues when passing it to the ListItem below.
            return GetInstance(new TablePasses<TK>(TablePasses.Transform(transform) as TablePasses<TK>, TablePasses.SortingOptions), SortingOptions, Bounds, StartPoint);
        }


        public IProcessTreeRoot<TK> Transform<TK>(Func<PatternElements<T>, PatternElements<TK>> transform)
        {
            // We need to explicitly cast the result of Transform to get around invariance issues when passing it to the ListItem below.
            return GetInstance(new TablePasses<TK>(TablePasses.Transform(transform) as TablePasses<TK>, TablePasses.SortingOptions), SortingOptions, Bounds, StartPoint);
        }

        public IProcessTreeRoot<TK> Transform<TK>(Func<TablePass<T>, TablePass<TK>> transform)
        {
            // We need to explicitly cast the result of Transform to get around invariance issues when passing it to the ListItem below.
            return GetInstance(new TablePasses<TK>(TablePasses.Transform(transform) as TablePasses<TK>, TablePasses.SortingOptions), SortingOptions, Bounds, StartPoint);
        }

        /// <summary>
        /// Overridable so a subclass can keep its own item type when rebuilt.
        /// </summary>
        protected virtual IProcessTreeRoot<TK> GetInstance<TK>(TablePasses<TK> source, SortingOptions sortingOptions,
            RectangularBounds bounds, Point2d startPoint)
        {
            return new FrameListItem<TK>(source, sortingOptions, bounds, startPoint);
        }

        /// <summary>
        /// Delegates to the passes. Only the pass index and pattern id affect the result there.
        /// </summary>
        public bool IsPatternInAnUpcomingPass(int frameIndex, int passIndex, Guid patternId)
        {
            return TablePasses.IsPatternInAnUpcomingPass(frameIndex, passIndex, patternId);
        }
    }
}
