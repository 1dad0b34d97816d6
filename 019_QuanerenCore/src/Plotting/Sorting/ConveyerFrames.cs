/*
 * Holds an ordered, read-only list of conveyor frames and answers whether a pattern still appears
 * later in the sequence, first within the current frame and then in the frames after it. Leaves
 * flattens every frame's elements in order. Each Transform maps every frame and rebuilds the list
 * through the virtual GetInstance, so a subclass can return its own type. TablePassOptions is
 * fixed at PauseOnComplete.
 */
using Quaneren.Core.Mathematics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Core.Plotting.Sorting
{
    public class ConveyerFrames<T> : ReadOnlyCollection<ConveyerFrame<T>>, IProcessTreeRoot<T>, INode
    {
        public ConveyerFrames(IEnumerable<ConveyerFrame<T>> source, SortingOptions sortingOptions) : base(source.ToList())
        {
            SortingOptions = sortingOptions;
        }


        public SortingOptions SortingOptions { get; }


        public PassOptions TablePassOptions
        {
            get { return PassOptions.PauseOnComplete; }
        }


        public IEnumerable<T> Leaves
        {
            get { return this.SelectMany(item => item.Leaves); }
        }


        public IProcessTreeRoot<TK> Transform<TK>(Func<T, TK> transform)
        {
            var list = this.Select(item => item.Transform(transform) as ConveyerFrame<TK>).ToList();
            return GetInstance(list, SortingOptions);
        }


        public IProcessTreeRoot<TK> Transform<TK>(Func<PatternElements<T>, PatternElements<TK>> transform)
        {
            var list = this.Select(item => item.Transform(transform) as ConveyerFrame<TK>).ToList();
            return GetInstance(list, SortingOptions);
        }

        public IProcessTreeRoot<TK> Transform<TK>(Func<TablePass<T>, TablePass<TK>> transform)
        {
            // ConveyerFrame returns the function's own result here, so the as cast leaves a null
            // entry for any frame the function does not turn into a ConveyerFrame<TK>.
            var list = this.Select(item => item.Transform(transform) as ConveyerFrame<TK>).ToList();
            return GetInstance(list, SortingOptions);
        }

        protected virtual IProcessTreeRoot<TK> GetInstance<TK>(IEnumerable<ConveyerFrame<TK>> source, SortingOptions sortingOptions)
        {
            return new ConveyerFrames<TK>(source, sortingOptions);
        }

        /// <summary>
        /// Looks only inside the given frame, at the copies after passIndex. An out-of-range
        /// frameIndex returns false instead of throwing.
        /// </summary>
        public bool IsPatternInAnUpcomingPass(int frameIndex, int passIndex, Guid patternId)
        {
            if (frameIndex < 0 || frameIndex >= Count)
            {
                return false;
            }
            
            return base[frameIndex].IsPatternInAnUpcomingPass(passIndex, patternId);
        }

        /// <summary>
        /// Example: with two frames, frameIndex 0 and passIndex 1, frame 0 is checked from item 2
        /// onward and then frame 1 from item 0. The first match returns true at once.
        /// </summary>
        public bool IsPatternInAnUpcomingFrame(int frameIndex, int passIndex, Guid patternId)
        {
            if (frameIndex < 0 || frameIndex >= Count)
            {
                return false;
            }

            if (base[frameIndex].IsPatternInAnUpcomingPass(passIndex, patternId))
            {
                return true;
            }

            frameIndex++;

            for (; frameIndex < Count; frameIndex++)
            {
                // Index -1 is passed because ConveyerFrame moves one step past it, so the search
                // starts at pass 0 of the next frame.
                if (base[frameIndex].IsPatternInAnUpcomingPass(-1, patternId))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
