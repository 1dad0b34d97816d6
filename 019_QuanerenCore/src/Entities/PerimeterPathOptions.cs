/*
 * Holds two fixed flags for building a perimeter path: both are false by default, or both are set
 * by the second constructor, whose second argument sets ForceRecalculate.
 */
using System.Diagnostics;

namespace Quaneren.Core.Entities
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class PerimeterPathOptions
    {
        public bool ForceNotchesInline { get; }

        public bool ForceRecalculate { get; }

        public PerimeterPathOptions()
        {
            ForceNotchesInline = false;
            ForceRecalculate = false;
        }

        public PerimeterPathOptions(bool forceNotchesInline, bool forceCycleRecalc)
        {
            ForceNotchesInline = forceNotchesInline;
            ForceRecalculate = forceCycleRecalc;
        }
    }
}
