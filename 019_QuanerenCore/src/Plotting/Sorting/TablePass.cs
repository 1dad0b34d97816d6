/*
 * Represents one table pass as an ordered list of copies, with the sorting options, pass options
 * and nest bounds it was built with. Leaves and CopyFragments flatten the copies in order. The
 * Transform overloads are virtual, so ConveyerFrame can rebuild its own type.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Core.Plotting.Sorting
{
    public class TablePass<T> : ReadOnlyCollection<PatternGroupingList<T>>, IProcessTreeRoot<T>, INode
    {
        public TablePass(IEnumerable<PatternGroupingList<T>> source, SortingOptions sortingOptions, PassOptions passOptions, RectangularBounds nestBounds) : base(source.ToList())
        {
            SortingOptions = sortingOptions;
            TablePassOptions = passOptions;
            Bounds = nestBounds;
        }

        public SortingOptions SortingOptions { get; }

        /// <summary>
        /// The first copy's start point, or Point2d.Zero when the pass holds no copies.
        /// </summary>
        public Point2d StartPoint => Count > 0 ? this[0].StartPoint : Point2d.Zero;

        public RectangularBounds Bounds { get; }

        public IEnumerable<T> Leaves
        {
            get { return this.SelectMany(item => item.Leaves); }
        }

        /// <summary>
        /// This enumerable will deliver all leaves the starting points indicating the individual patterns.
        /// </summary>
        public IEnumerable<PatternElements<T>> CopyFragments
        {
            get { return this.SelectMany(item => item); }
        }

        public PassOptions TablePassOptions { get; }


        public virtual IProcessTreeRoot<TK> Transform<TK>(Func<T, TK> transform)
        {
            // Maps each copy and builds a new pass that keeps SortingOptions, TablePassOptions and
            // Bounds.
            return new TablePass<TK>(this.Select(item => item.Transform(transform)).ToList(), SortingOptions, TablePassOptions, Bounds);
        }

        public virtual IProcessTreeRoot<TK> Transform<TK>(Func<TablePass<T>, TablePass<TK>> transform)
        {
            // The function receives the whole pass and its result is returned as is, so the
            // function alone decides the options and bounds of the new pass.
            return transform.Invoke(this);
        }


        public virtual IProcessTreeRoot<TK> Transform<TK>(Func<PatternElements<T>, PatternElements<TK>> transform)
        {
            return new TablePass<TK>(this.Select(item => item.Transform(transform)).ToList(), SortingOptions, TablePassOptions, Bounds);
        }

        /// <summary>
        /// Ignores both indices and only reports whether this pass itself contains the pattern.
        /// </summary>
        public bool IsPatternInAnUpcomingPass(int frameIndex, int passIndex, Guid patternId)
        {
            return ContainsPattern(patternId);
        }

        /// <summary>
        /// Returns true as soon as any copy holds a PatternElements with that id. An empty pass
        /// returns false.
        /// </summary>
        public bool ContainsPattern(Guid patternId)
        {
            foreach (var patternElements in this)
            {
                if (patternElements.ContainsPattern(patternId))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
