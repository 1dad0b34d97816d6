/*
 * Groups the per-pattern element lists that make up one copy and keeps the sorting options they
 * came with. Callers can flatten these lists, transform them, or search them by pattern id.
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
    /// <remarks>
    /// This class represents one copy.
    /// </remarks>
    public class PatternGroupingList<T> : ReadOnlyCollection<PatternElements<T>>
    {
        public PatternGroupingList(IEnumerable<PatternElements<T>> source, SortingOptions sortingOptions) : base(source.ToList())
        {
            SortingOptions = sortingOptions;
        }

        /// <summary>
        /// Taken from the first pattern's start point, which itself comes from that pattern's first
        /// element. An empty copy starts at Point2d.Zero.
        /// </summary>
        public Point2d StartPoint => Count > 0 ? this[0].StartPoint : Point2d.Zero;

        public SortingOptions SortingOptions { get; }

        public IEnumerable<T> Leaves
        {
            get { return this.SelectMany(item => item); }
        }


        public PatternGroupingList<TK> Transform<TK>(Func<T, TK> transform)
        {
            var transformedFragments = this.Select(item => item.Transform(transform)).ToList();
            return new PatternGroupingList<TK>(transformedFragments, SortingOptions);
        }

        /// <summary>
        /// Hands each PatternElements to the function whole, unlike the overload above that maps
        /// single elements. SortingOptions is copied either way.
        /// </summary>
        public PatternGroupingList<TK> Transform<TK>(Func<PatternElements<T>, PatternElements<TK>> transform)
        {
            var transformedFragments = this.Select(transform).ToList();
            return new PatternGroupingList<TK>(transformedFragments, SortingOptions);
        }


        /// <summary>
        /// Compares the id against each PatternInfo.Id and stops at the first match. An empty copy
        /// returns false.
        /// </summary>
        public bool ContainsPattern(Guid patternId)
        {
            foreach (var patternElements in this)
            {
                if (patternElements.PatternInfo.Id == patternId)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
