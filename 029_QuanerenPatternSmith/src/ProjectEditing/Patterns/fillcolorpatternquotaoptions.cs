/*
 * Sets up the quota section of the fill color window from the quota fill settings of the selected
 * patterns. It follows the same agree-or-Mixed rule as the pattern and copy sections. This section
 * alone also offers CurrentMaterial. The initial color and striping are held in get-only
 * properties that are assigned once in the constructor. The base class compares the current
 * selection against these values in HasChanges and restores them in ResetOptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public class FillColorPatternQuotaOptions : FillColorOptions
    {
        private readonly List<FillColorUseOption> _useOptions;
        private readonly FillColorUseOption _initialUseOption;

        public FillColorPatternQuotaOptions(FillColorWindowContext context) : base(context)
        {
            var patterns = context.Document.SelectedPatterns;
            // First requires at least one selected pattern.
            var firstPattern = patterns.First();
            // CurrentMaterial appears only in this section's list, so material-based quota fills
            // can be chosen.
            _useOptions = new List<FillColorUseOption>
            {
                FillColorUseOption.None,
                FillColorUseOption.Grade,
                FillColorUseOption.Group,
                FillColorUseOption.Custom,
                FillColorUseOption.CurrentMaterial
            };
            // Comparing each pattern with the first detects any disagreement in style, color or
            // striping. One selected pattern never gives Mixed.
            if (!(patterns.Skip(1).All(p => p.QuotaFillColorStyle == firstPattern.QuotaFillColorStyle) &&
                 patterns.Skip(1).All(p => p.QuotaFillColor.Equals(firstPattern.QuotaFillColor)) &&
                 patterns.Skip(1).All(p => p.QuotaFillStriped == firstPattern.QuotaFillStriped)))
            {
                _initialUseOption = FillColorUseOption.Mixed;
                // In this branch InitialIsStriped is never assigned and so stays false, which
                // matches the false passed below.
                InitialColor = new HSLColor(0, 0.5, 1, 0);
                _useOptions.Add(FillColorUseOption.Mixed);
                SetStyleAndColorOnly(FillColorUseOption.Mixed, Colors.Transparent, false);
            }
            else
            {
                _initialUseOption = GetUseOptionFromColorStyle(firstPattern.QuotaFillColorStyle);
                InitialColor = firstPattern.QuotaFillColor;
                InitialIsStriped = firstPattern.QuotaFillStriped;
                // This seeds the current selection from the first pattern's quota values, which
                // equal the initial values just stored.
                SetStyleAndColorOnly(_initialUseOption, firstPattern.QuotaFillColor, firstPattern.QuotaFillStriped);
            }
        }

        public string Header => Resources.PatternQuotaMet;

        public override IEnumerable<FillColorUseOption> UseOptions => _useOptions;

        protected override FillColorUseOption InitialUseOption => _initialUseOption;

        protected override HSLColor InitialColor { get; }

        protected override bool InitialIsStriped { get; }
    }
}
