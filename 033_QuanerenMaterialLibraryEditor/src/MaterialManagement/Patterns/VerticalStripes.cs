/*
 * Edits a vertical stripe pattern: the horizontal offset and repeat width are copied from the
 * given VerticalStripeMaterialPattern, changed through notifying setters and combined with Width
 * into a new pattern by BuildMaterialPattern. A length-unit handler re-notifies the three length
 * properties until Cleanup detaches it.
 */
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.Presentation.Core.Data;
using System;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns
{
    public class VerticalStripes : PatternBase
    {
        private double _horizontalOffset;
        private double _horizontalRepeatWidth;

        public VerticalStripes(TemplateItemBase parent, VerticalStripeMaterialPattern pattern) : base(parent, pattern.Width)
        {
            // Throws before any field is copied or the settings handler is attached, so a failed
            // construction leaves no subscription behind.
            if (parent == null || pattern == null)
            {
                throw new NullReferenceException("A required dependency was null.");
            }
                
            Pattern = pattern;
            _horizontalOffset = pattern.HorizontalOffset;
            _horizontalRepeatWidth = pattern.HorizontalRepeatWidth;

            AppSettings.Default.LengthUnitsChanged += LibraryPreferences_LengthUnitsChanged;
        }

        private void LibraryPreferences_LengthUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Width);
            RaisePropertyChanged(() => HorizontalOffset);
            RaisePropertyChanged(() => HorizontalRepeatWidth);
        }

        public override void Cleanup()
        {
            AppSettings.Default.LengthUnitsChanged -= LibraryPreferences_LengthUnitsChanged;
            base.Cleanup();
        }

        public override MaterialPattern BuildMaterialPattern()
        {
            // Uses the current fields, not Pattern, so edits made here reach the result.
            return new VerticalStripeMaterialPattern(Width, _horizontalOffset, _horizontalRepeatWidth);
        }


        public override string Name => Quaneren.Presentation.Core.Properties.Resources.MaterialPatternVerticalStripes;
        public VerticalStripeMaterialPattern Pattern { get; }

        public double HorizontalOffset
        {
            get { return _horizontalOffset; }
            set { Set(() => HorizontalOffset, ref _horizontalOffset, value); }
        }

        public double HorizontalRepeatWidth
        {
            get { return _horizontalRepeatWidth; }
            // Floors the value at 0.01, so entering 0 stores 0.01; the offset accepts any value,
            // negatives included.
            set { Set(() => HorizontalRepeatWidth, ref _horizontalRepeatWidth, Math.Max(.01, value)); }
        }
    }

}
