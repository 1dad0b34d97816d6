/*
 * Copies an alternating-stripe material pattern into editable fields and lets the editor change
 * them through notifying properties. BuildMaterialPattern then makes a new
 * AlternatingStripeMaterialPattern from the current values, while Pattern still holds the pattern
 * the editor started from, which nothing here writes to. RepeatWidth and the two stripe offsets
 * are recomputed from Width and the fields on every read, so they raise no change notification of
 * their own.
 */
using System;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns
{
    /// <summary>
    /// Editable alternating-stripe pattern; the near and far edges are the distances from the lower
    /// and upper material edges to the pattern, and the repeat width and stripe offsets follow from
    /// the values.
    /// </summary>
    public class AlternatingStripes : PatternBase
    {
        private double _selvage;
        private int _numberOfRepeats;
        private double _nearEdge;
        private double _farEdge;
        private StripeOffsetPreference _stripeOffsetPreference;

        public AlternatingStripes(TemplateItemBase parent, AlternatingStripeMaterialPattern pattern) : base(parent, pattern.Width)
        {
            Pattern = pattern;
            _selvage = pattern.Selvage;
            _numberOfRepeats = pattern.NumberOfRepeats;
            // The editor's near and far edges hold the pattern's lower and upper edge distances,
            // and are passed back in that order when the pattern is rebuilt.
            _nearEdge = pattern.LowerEdgeToRepeat;
            _farEdge = pattern.UpperEdgeToRepeat;
            _stripeOffsetPreference = pattern.StripeOffsetPreference;
        }

        public override MaterialPattern BuildMaterialPattern()
        {
            // Width comes from PatternBase, whose setter already keeps it at 0.01 or more.
            return new AlternatingStripeMaterialPattern(Width, _selvage, _numberOfRepeats, _nearEdge, _farEdge, _stripeOffsetPreference);
        }

        public override string Name => Quaneren.Presentation.Core.Properties.Resources.MaterialPatternAlternatingStripes;

        public AlternatingStripeMaterialPattern Pattern { get; }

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

        public double NearEdge
        {
            get => _nearEdge;
            set => Set(() => NearEdge, ref _nearEdge, value);
        }

        public double FarEdge
        {
            get => _farEdge;
            set => Set(() => FarEdge, ref _farEdge, value);
        }

        public StripeOffsetPreference StripeOffsetPreference
        {
            get => _stripeOffsetPreference;
            set => Set(() => StripeOffsetPreference, ref _stripeOffsetPreference, value);
        }

        /// <summary>
        /// This is computed from the current width, selvage and repeat count on each read, and
        /// nothing is cached.
        /// </summary>
        public double RepeatWidth => StripeMaterialPattern.GetRepeatWidth(Width, _selvage, _numberOfRepeats);

        /// <summary>
        /// CalculateOffsets runs once for each offset property, and each property reads one member
        /// of the tuple it returns.
        /// </summary>
        public double PrimaryStripeOffset => AlternatingStripeMaterialPattern.CalculateOffsets(Width, _selvage, _nearEdge, _farEdge, _numberOfRepeats).stripe1Offset;

        public double SecondaryStripeOffset => AlternatingStripeMaterialPattern.CalculateOffsets(Width, _selvage, _nearEdge, _farEdge, _numberOfRepeats).stripe2Offset;
    }
}
