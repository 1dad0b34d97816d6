using System;

namespace Quaneren.Core.Nesting.Pattern
{
    /// <summary>
    /// Names the pattern (copy) that a group of plot entities comes from. Id is the copy's id, or
    /// Guid.Empty for groups that belong to no pattern; an exploded group is sorted as loose
    /// entities rather than as one piece.
    /// </summary>
    public class PlotPatternInfo
    {
        public static readonly PlotPatternInfo CutOffLinePatternInfo = new PlotPatternInfo("Cut Off Line", true);

        public static readonly PlotPatternInfo AlignLinePatternInfo = new PlotPatternInfo("Align Line", true);

        public PlotPatternInfo(string patternName, bool isExploded) : this(patternName, Guid.Empty, isExploded) { }

        public PlotPatternInfo(string patternName, Guid id, bool isExploded)
        {
            PatternName = patternName;
            Id = id;
            IsExploded = isExploded;
        }

        public string PatternName { get; }

        public Guid Id { get; }

        public bool IsExploded { get; }

        public string DebuggerDisplay => $"Pattern: {PatternName}, id: {Id}, exploded: {IsExploded}";

        /// <summary>
        /// The same pattern, marked as exploded.
        /// </summary>
        public static PlotPatternInfo ExplodePattern(PlotPatternInfo patternInfo)
        {
            return new PlotPatternInfo(patternInfo.PatternName, patternInfo.Id, true);
        }
    }
}
