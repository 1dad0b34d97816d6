/*
 * Defines a node that carries sorting options, and a generic tree root built on it. The root
 * exposes its leaves and pass options, can be mapped to a new element type per leaf, per
 * PatternElements or per TablePass, and can be asked whether a pattern id appears in a later pass.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Core.Plotting.Sorting
{
    public interface INode
    {
        SortingOptions SortingOptions { get; }
    }

    public interface IProcessTreeRoot<T>
        : INode
    {
        IEnumerable<T> Leaves { get; }

        IProcessTreeRoot<TK> Transform<TK>(Func<T, TK> transform);

        IProcessTreeRoot<TK> Transform<TK>(Func<PatternElements<T>, PatternElements<TK>> transform);

        IProcessTreeRoot<TK> Transform<TK>(Func<TablePass<T>, TablePass<TK>> transform);

        PassOptions TablePassOptions { get; }

        bool IsPatternInAnUpcomingPass(int frameIndex, int passIndex, Guid patternId);
    }
}
