/*
 * Holds the elements of one pattern together with its PlotPatternInfo, copying the source into a
 * fixed list at construction.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Core.Plotting.Sorting
{
    public class PatternElements<T> : ReadOnlyCollection<T>
    {
        public PatternElements(PlotPatternInfo patternInfo, IEnumerable<T> source) : base(source.ToList())
        {
            PatternInfo = patternInfo;
        }

        public PlotPatternInfo PatternInfo { get; }

        /// <summary>
        /// Derived from the first element only. A ContinuousEntity gives its Start, a
        /// DiscreteEntity gives its Center, and an empty list or any other element type gives
        /// Point2d.Zero.
        /// </summary>
        public Point2d StartPoint
        {
            get
            {
                if (!this.Any())
                {
                    return Point2d.Zero;
                }
                
                var firstElement = this[0];
                
                if (firstElement is ContinuousEntity entity)
                {
                    return new Point2d(entity.Start.X, entity.Start.Y);
                }

                if (firstElement is DiscreteEntity point)
                {
                    return new Point2d(point.Center.X, point.Center.Y);

                }

                return Point2d.Zero;
            }
        }


        /// <summary>
        /// Maps every element in order and keeps the same PatternInfo, so the pattern's identity
        /// survives the transform.
        /// </summary>
        public PatternElements<TK> Transform<TK>(System.Func<T, TK> transform)
        {
            var result = this.Select(transform).ToList();
            return new PatternElements<TK>(PatternInfo, result);
        }
    }
}
