/*
 * Pairs a list of motion elements with the pattern info they came from. The list is kept by
 * reference, so later changes by callers show here.
 */
using System.Collections.Generic;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.MotionControl.Engine.ElementGeneration
{
    public class MotionCopy
    {
        public MotionCopy(List<MotionElement> elements, PlotPatternInfo patternInfo)
        {
            Elements = elements;
            ParentPatternInfo = patternInfo;
        }

        public List<MotionElement> Elements { get; }
        public PlotPatternInfo ParentPatternInfo { get; }
    }
}
