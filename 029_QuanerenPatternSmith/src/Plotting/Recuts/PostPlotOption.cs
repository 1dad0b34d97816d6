
namespace Quaneren.PatternSmith.Plotting.Recuts
{
    /// <summary>
    /// Options determine how and when completed patterns are removed from a nest, and which remaining patterns are moved to a new recut nest
    /// <list type="bullet">
    ///     <item>Do nothing</item>
    ///     <item>Remove nest completely</item>
    ///     <item>Remove completed patterns, including portions contained in recuts</item>
    ///     <item>Remove completed patterns, excluding portions contained in recuts</item>
    ///     <item>Create recut nest from patterns contained in recuts, remove all other patterns from nest</item>
    ///     <item>Create recut nest from patterns contained in recuts and completed patterns, remove all other patterns from nest</item>
    /// </list>
    /// </summary>
    public enum PostPlotOption
    {
        /// <summary>
        /// Members get implicit values from 0 in the order listed. Append new options at the end so
        /// persisted values keep their meaning.
        /// </summary>
        DoNothing,
        RemoveNest,
        /// <summary>
        /// This removes completed patterns even where portions of them lie in recuts.
        /// </summary>
        RemoveCompletedIncludingRecutsFromNest,
        /// <summary>
        /// This removes completed patterns but keeps any portions that lie in recuts.
        /// </summary>
        RemoveCompletedExcludingRecutsFromNest,
        MakeRecutNest,
        /// <summary>
        /// This differs from MakeRecutNest by also including completed patterns in the new recut
        /// nest.
        /// </summary>
        MakeRecutNestWithIncomplete,
    }
}
