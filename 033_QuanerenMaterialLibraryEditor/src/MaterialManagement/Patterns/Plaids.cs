/*
 * Edits a plaid pattern: the two offsets and two repeat widths are copied from the given
 * PlaidMaterialPattern into fields, changed through notifying setters, and turned into a fresh
 * PlaidMaterialPattern by BuildMaterialPattern, while Pattern keeps the source object and is not
 * touched by edits here. A length-unit change re-notifies all five length properties so views
 * redisplay them, and Cleanup detaches that handler.
 */
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.Presentation.Core.Data;
using System;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns
{
    public class Plaids : PatternBase
    {
        private double _horizontalOffset;

        private double _horizontalRepeatWidth;

        private double _verticalOffset;
        private double _verticalRepeatWidth;
        public Plaids(TemplateItemBase parent, PlaidMaterialPattern pattern) : base(parent, pattern.Width)
        {
            Pattern = pattern;

            _horizontalOffset = pattern.HorizontalOffset;
            _horizontalRepeatWidth = pattern.HorizontalRepeatWidth;
            _verticalOffset = pattern.VerticalOffset;
            _verticalRepeatWidth = pattern.VerticalRepeatWidth;

            AppSettings.Default.LengthUnitsChanged += LibraryPreferences_LengthUnitsChanged;
        }

        private void LibraryPreferences_LengthUnitsChanged(object sender, EventArgs e)
        {
            // Width lives in the base class yet is refreshed here alongside the four plaid values.
            RaisePropertyChanged(() => Width);
            RaisePropertyChanged(() => HorizontalOffset);
            RaisePropertyChanged(() => HorizontalRepeatWidth);
            RaisePropertyChanged(() => VerticalOffset);
            RaisePropertyChanged(() => VerticalRepeatWidth);
        }

        public override MaterialPattern BuildMaterialPattern()
        {
            // Reads the current field values, so edits made since construction appear in the built
            // pattern.
            return new PlaidMaterialPattern(Width, _horizontalOffset, _horizontalRepeatWidth, _verticalOffset, _verticalRepeatWidth);
        }

        public override string Name => Quaneren.Presentation.Core.Properties.Resources.MaterialPatternPlaids;

        public PlaidMaterialPattern Pattern { get; }


        public double HorizontalOffset
        {
            get { return _horizontalOffset; }
            set { Set(() => HorizontalOffset, ref _horizontalOffset, value); }
        }

        public double HorizontalRepeatWidth
        {
            get { return _horizontalRepeatWidth; }
            // Clamped to at least 0.01: setting 0 or -3 stores 0.01, while 2.5 is kept as given.
            set { Set(() => HorizontalRepeatWidth, ref _horizontalRepeatWidth, Math.Max(.01, value)); }
        }

        public double VerticalOffset
        {
            get { return _verticalOffset; }
            set { Set(() => VerticalOffset, ref _verticalOffset, value); }
        }

        public double VerticalRepeatWidth
        {
            get { return _verticalRepeatWidth; }
            // Same 0.01 floor as the horizontal repeat width; the offsets have none.
            set { Set(() => VerticalRepeatWidth, ref _verticalRepeatWidth, Math.Max(.01, value)); }
        }

        public override void Cleanup()
        {
            AppSettings.Default.LengthUnitsChanged -= LibraryPreferences_LengthUnitsChanged;
            base.Cleanup();
        }
    }
}
