/*
 * Delegate type that merges a read-only list of patterns into a single Pattern.
 */
using System.Collections.Generic;
using Quaneren.Core;

namespace Quaneren.PatternSmith.Plugins
{
    public delegate Quaneren.Core.Pattern PatternCombiner(IReadOnlyList<Quaneren.Core.Pattern> patterns);
}
