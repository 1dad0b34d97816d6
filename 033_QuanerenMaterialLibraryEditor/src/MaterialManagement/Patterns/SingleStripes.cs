/*
 * Holds an editable copy of a single-stripe pattern's selvage and repeat count, on top of the
 * width kept by PatternBase, and builds a new SingleStripeMaterialPattern from them. RepeatWidth
 * and Offset are computed on each read. Because Offset is derived from RepeatWidth, changing the
 * width, selvage or repeats moves both.
 */
using System;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns
{
    /// <summary>
    /// Editable single-stripe pattern; the repeat width and offset follow from the width, selvage
    /// and number of repeats.
    /// </summary>
    public class SingleStripes : PatternBase
    {
        private double _selvage;
        private int _numberOfRepeats;

        public SingleStripes(TemplateItemBase parent, SingleStripeMaterialPattern pattern) : base(parent, pattern.Width)
        {
            Pattern = pattern;
            _selvage = pattern.Selvage;
            _numberOfRepeats = pattern.NumberOfRepeats;
        }

        public override MaterialPattern BuildMaterialPattern()
        {
            // Builds a fresh pattern from the edited values, while Pattern stays the one the
            // editor started from.
            return new SingleStripeMaterialPattern(Width, _selvage, _numberOfRepeats);
        }

        public override string Name => Quaneren.Presentation.Core.Properties.Resources.MaterialPatternSingleStripes;

        public SingleStripeMaterialPattern Pattern { get; }

        public double Selvage
        {
            get => _selvage;
            set => Set(() => Selvage, ref _selvage, value);
        }

        public int NumberOfRepeats
        {
            get => _numberOfRepeats;
            // At least one repeat, as the material pattern keeps.
            set => Set(() => NumberOfRepeats, ref _numberOfRepeats, Math.Max(1, value));
        }

        public double RepeatWidth => StripeMaterialPattern.GetRepeatWidth(Width, _selvage, _numberOfRepeats);

        /// <summary>
        /// This reads the freshly computed RepeatWidth, so it reflects edits that have not yet been
        /// built into a pattern.
        /// </summary>
        public double Offset => SingleStripeMaterialPattern.GetOffset(_selvage, RepeatWidth);
    }
}
