/*
 * Holds the ordered passes of one frame and the sorting options they share, flattening them into
 * leaves or per-pattern fragments in pass order. Each Transform maps every pass and rebuilds
 * through the virtual GetInstance. The upcoming-pass search scans only the passes after a given
 * index. TablePassOptions is fixed at PauseOnComplete.
 */
using Quaneren.Core.Mathematics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Core.Plotting.Sorting
{
    public class TablePasses<T> : ReadOnlyCollection<TablePass<T>>, IProcessTreeRoot<T>, INode
    {
        public SortingOptions SortingOptions { get; }

        public PassOptions TablePassOptions
        {
            get { return PassOptions.PauseOnComplete; }
        }


        public IEnumerable<T> Leaves
        {
            get { return this.SelectMany(item => item.Leaves); }
        }

        public IEnumerable<PatternElements<T>> CopyFragments
        {
            get { return this.SelectMany(item => item.CopyFragments); }
        }


        public TablePasses(IEnumerable<TablePass<T>> source, SortingOptions sortingOptions) : base(source.ToList())
        {
            SortingOptions = sortingOptions;
        }


        public IProcessTreeRoot<TK> Transform<TK>(Func<T, TK> transform)
        {
            // The as cast recovers TablePass<TK> from the interface type each pass returns.
            // ConveyerFrame items come back as ConveyerFrames because they override Transform.
            var list = this.Select(item => item.Transform(transform) as TablePass<TK>).ToList();
            return GetInstance(list, SortingOptions);
        }


        public IProcessTreeRoot<TK> Transform<TK>(Func<PatternElements<T>, PatternElements<TK>> transform)
        {
            var list = this.Select(item => item.Transform(transform) as TablePass<TK>).ToList();
            return GetInstance(list, SortingOptions);
        }
        
        public IProcessTreeRoot<TK> Transform<TK>(Func<TablePass<T>, TablePass<TK>> transform)
        {
            var list = this.Select(item => item.Transform(transform) as TablePass<TK>).ToList();
            return GetInstance(list, SortingOptions);
        }

        protected virtual IProcessTreeRoot<TK> GetInstance<TK>(IEnumerable<TablePass<TK>> source, SortingOptions sortingOptions)
        {
            return new TablePasses<TK>(source, sortingOptions);
        }

        /// <summary>
        /// frameIndex is not used, and only passes after passIndex are checked. Example: with four
        /// passes and passIndex 1, passes 2 and 3 are searched. A passIndex of -1 searches all
        /// passes, and Count - 1 or more returns false.
        /// </summary>
        public bool IsPatternInAnUpcomingPass(int frameIndex, int passIndex, Guid patternId)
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
