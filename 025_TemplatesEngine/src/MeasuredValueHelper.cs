using System;

namespace Templates.Engine
{
    /// <summary>
    /// Hands the measured lengths and the id of the pattern being regenerated to the controls that
    /// read their values while changing the pattern.
    /// </summary>
    internal class MeasuredValueHelper
    {
        public MeasuredValueHelper(MeasuredLengthManager measuredLengths, Guid patternId)
        {
            MeasuredLengths = measuredLengths;
            PatternId = patternId;
        }

        public MeasuredLengthManager MeasuredLengths { get; }

        public Guid PatternId { get; }
    }
}
