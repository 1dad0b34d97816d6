/*
 * Models one conveyor frame as a table pass whose items are copies (PatternGroupingList). It adds
 * a frame width and an advance distance, and the element-level Transform overloads carry both into
 * the new frame along with the sorting options. The base pass is built with PauseOnComplete and a
 * new RectangularBounds rather than bounds from the caller.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core.Plotting.Sorting
{
    public class ConveyerFrame<T> : TablePass<T>
    {
        public ConveyerFrame(IEnumerable<PatternGroupingList<T>> source, NonnegativeDouble frameWidth, 
            NonnegativeDouble advanceDistance, SortingOptions sortingOptions) : base(source, sortingOptions, PassOptions.PauseOnComplete, new RectangularBounds())
        {
            FrameWidth = frameWidth;
            AdvanceDistance = advanceDistance;
        }


        public NonnegativeDouble FrameWidth { get; set; }

        public NonnegativeDouble AdvanceDistance { get; }


        public override IProcessTreeRoot<TK> Transform<TK>(Func<T, TK> transform)
        {
            var list = this.Select(item => item.Transform(transform)).ToList();
            return new ConveyerFrame<TK>(list, FrameWidth, AdvanceDistance, SortingOptions);
        }

        /// <summary>
        /// Unlike the other overloads, this returns whatever the function yields, so the result
        /// keeps the frame width and advance distance only if the function builds a ConveyerFrame
        /// itself.
        /// </summary>
        public override IProcessTreeRoot<TK> Transform<TK>(Func<TablePass<T>, TablePass<TK>> transform)
        {
            return transform.Invoke(this);
        }

        public override IProcessTreeRoot<TK> Transform<TK>(Func<PatternElements<T>, PatternElements<TK>> transform)
        {
            var list = this.Select(item => item.Transform(transform)).ToList();
            return new ConveyerFrame<TK>(list, FrameWidth, AdvanceDistance, SortingOptions);
        }

        /// <summary>
        /// Scans only the items (copies) after passIndex, and passIndex must be at least -1. With
        /// -1 the scan starts at item 0, and any passIndex at or past Count - 1 returns false.
        /// Example: with three items and passIndex 0, items 1 and 2 are checked.
        /// </summary>
        public bool IsPatternInAnUpcomingPass(int passIndex, Guid patternId)
        {
            passIndex++;
            
            for (; passIndex < Count; passIndex++)
            {
                if (base[passIndex].ContainsPattern(patternId))
                {
                    return true;
                }
            }
            
            return false;
        }
    }
}
