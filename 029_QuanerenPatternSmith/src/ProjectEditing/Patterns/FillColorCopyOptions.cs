/*
 * Sets up the copy section of the fill color window from the copy fill settings of the selected
 * patterns. Style, color and striping are read from the first pattern and compared with every
 * other pattern. Those values are stored as the initial values and also become the current
 * selection. The base class later compares the current selection with these initial values in
 * HasChanges and restores them in ResetOptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public class FillColorCopyOptions : FillColorOptions
    {
        private readonly List<FillColorUseOption> _useOptions;
        private readonly FillColorUseOption _initialUseOption;
        private readonly HSLColor _initialColor;
        private readonly bool _initialIsStriped;

        public FillColorCopyOptions(FillColorWindowContext context) : base(context)
        {
            // At least one pattern must be selected, because First throws on an empty sequence.
            var patterns = context.Document.SelectedPatterns;
            var firstPattern = patterns.First();
            // Unlike the quota section, the copy section offers no CurrentMaterial choice.
            _useOptions = new List<FillColorUseOption>
            {
                FillColorUseOption.None,
                FillColorUseOption.Grade,
                FillColorUseOption.Group,
                FillColorUseOption.Custom
            };
            // With one selected pattern, each Skip(1).All is true and that pattern's values are
            // used. Any difference in style, color or striping across the selection leads to
            // Mixed.
            if (!(patterns.Skip(1).All(p => p.CopyFillColorStyle == firstPattern.CopyFillColorStyle) &&
                  patterns.Skip(1).All(p => p.CopyFillColor.Equals(firstPattern.CopyFillColor)) &&
                  patterns.Skip(1).All(p => p.CopyFillStriped == firstPattern.CopyFillStriped)))
            {
                _initialUseOption = FillColorUseOption.Mixed;
                _initialColor = new HSLColor(0, 0.5, 1, 0);
                // Mixed is added to the offered options only in this case, so the list can show it
                // as the current state.
                _useOptions.Add(FillColorUseOption.Mixed);
                // This writes the backing fields with no change notifications. _initialIsStriped
                // keeps its default false, the same value passed here.
                SetStyleAndColorOnly(FillColorUseOption.Mixed, Colors.Transparent, false);
            }
            else
            {
                _initialUseOption = GetUseOptionFromColorStyle(firstPattern.CopyFillColorStyle);
                _initialColor = firstPattern.CopyFillColor;
                _initialIsStriped = firstPattern.CopyFillStriped;
                SetStyleAndColorOnly(_initialUseOption, _initialColor, _initialIsStriped);
            }
        }

        public string Header => Resources.Copy;

        public override IEnumerable<FillColorUseOption> UseOptions => _useOptions;

        protected override FillColorUseOption InitialUseOption => _initialUseOption;

        protected override HSLColor InitialColor => _initialColor;

        protected override bool InitialIsStriped => _initialIsStriped;
    }
}
