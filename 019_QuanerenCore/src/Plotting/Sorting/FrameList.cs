/*
 * Holds a read-only sequence of frame items, each pairing its own TablePasses with bounds and a
 * start point, and exposes them as one process tree. Leaves flattens the items in order. Each
 * Transform rebuilds every item around its transformed TablePasses and copies the item's sorting
 * options, bounds and start point unchanged, so only the element data changes. TablePassOptions is
 * fixed at PauseOnComplete.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Core.Plotting.Sorting
{
    public class FrameList<T> : ReadOnlyCollection<FrameListItem<T>>, IProcessTreeRoot<T>, INode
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


        public FrameList(IEnumerable<FrameListItem<T>> source, SortingOptions sortingOptions) : base(source.ToList())
        {
            SortingOptions = sortingOptions;
        }


        public IProcessTreeRoot<TK> Transform<TK>(Func<T, TK> mapper)
        {
            var list = new List<FrameListItem<TK>>();
            
            foreach (var item in this)
            {
                // TablePasses.Transform returns the interface type, so the as cast recovers
                // TablePasses<TK>. The cast yields null if that call produces any other type.
                list.Add(new FrameListItem<TK>(item.TablePasses.Transform(mapper) as TablePasses<TK>, item.SortingOptions, item.Bounds, item.StartPoint));
            }
            
            return new FrameList<TK>(list, SortingOptions);
        }

        public IProcessTreeRoot<TK> Transform<TK>(Func<PatternElements<T>, PatternElements<TK>> transform)
        {
            var list = new List<FrameListItem<TK>>();
            
            foreach (var item in this)
            {
                list.Add(new FrameListItem<TK>(item.TablePasses.Transform(transform) as TablePasses<TK>, item.SortingOptions, item.Bounds, item.StartPoint));
            }
            
            return new FrameList<TK>(list, SortingOptions);
        }
        
        public IProcessTreeRoot<TK> Transform<TK>(Func<TablePass<T>, TablePass<TK>> transform)
        {
            var list = new List<FrameListItem<TK>>();
            
            foreach (var item in this)
            {
                list.Add(new FrameListItem<TK>(item.TablePasses.Transform(transform) as TablePasses<TK>, item.SortingOptions, item.Bounds, item.StartPoint));
            }
            
            return new FrameList<TK>(list, SortingOptions);
        }
        
        /// <summary>
        /// Asks only the item at frameIndex, which searches the passes after passIndex inside that
        /// item; later frames are not searched. An out-of-range frameIndex returns false.
        /// </summary>
        public bool IsPatternInAnUpcomingPass(int frameIndex, int passIndex, Guid patternId)
        {
            if (frameIndex < 0 || frameIndex >= Count)
            {
                return false;
            }
            
            return base[frameIndex].IsPatternInAnUpcomingPass(frameIndex, passIndex, patternId);
        }
    }
}
