/*
 * Fixed nest settings with special placement on and the cut copy restriction set to Always, while
 * both length properties throw NotSupportedException when read, so callers must take lengths from
 * another source.
 */
using System;

using Quaneren.Presentation.Core.Data;

namespace Workflow.ProductPackaging.Nesting
{
    internal class DefaultNestSettings : INestSettings
    {
        public bool EnableSpecialPlacement => true;

        public CutCopyRestrictionCondition CutCopyRestrictionCondition => CutCopyRestrictionCondition.Always;

        public double ConveyorNestLengthOverride =>
            throw new NotSupportedException("This property cannot be used.  The value must come from somewhere else");

        /// <summary>
        /// The nesting length comes from the destination's plotter, not from these settings.
        /// </summary>
        public double NestingLength =>
            throw new NotSupportedException("This property cannot be used.  The value must come from somewhere else");
    }
}
