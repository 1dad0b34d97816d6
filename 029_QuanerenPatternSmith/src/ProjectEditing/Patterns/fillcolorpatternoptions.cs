/*
 * Sets up the pattern section of the fill color window from the pattern fill settings of the
 * selected patterns. Each pattern's style, color and striping are compared with those of the first
 * one. If they all agree, those values become both the initial values and the current selection.
 * If they differ, Mixed is used and added to the options on offer. The base class checks changes
 * and resets against these initial values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Properties;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public class FillColorPatternOptions : FillColorOptions
    {
        private readonly List<FillColorUseOption> _useOptions;
        private readonly FillColorUseOption _initialUseOption;
        private readonly HSLColor _initialColor;
        private readonly bool _initialIsStriped;

        public FillColorPatternOptions(FillColorWindowContext context) : base(context)
        {
            // First throws on an empty sequence, so at least one selected pattern is required.
            var patterns = context.Document.SelectedPatterns;
            var firstPattern = patterns.First();
            // CurrentMaterial is not offered in the pattern section.
            _useOptions = new List<FillColorUseOption>
            {
                FillColorUseOption.None,
                FillColorUseOption.Grade,
                FillColorUseOption.Group,
                FillColorUseOption.Custom
            };
            // Any single difference in style, color or striping makes the section Mixed. A single
            // selected pattern always agrees with itself.
            if (!(patterns.Skip(1).All(p => p.PatternFillColorStyle == firstPattern.PatternFillColorStyle) &&
                patterns.Skip(1).All(p => p.PatternFillColor.Equals(firstPattern.PatternFillColor)) &&
                  patterns.Skip(1).All(p => p.PatternFillStriped == firstPattern.PatternFillStriped)))
            {
                _initialUseOption = FillColorUseOption.Mixed;
                // This fixed color is the baseline that HasChanges compares against while the
                // section is Mixed. _initialIsStriped keeps its default false.
                _initialColor = new HSLColor(0, 0.5, 1, 0);
                _useOptions.Add(FillColorUseOption.Mixed);
                SetStyleAndColorOnly(FillColorUseOption.Mixed, Colors.Transparent, false);
            }
            else
            {
                _initialUseOption = GetUseOptionFromColorStyle(firstPattern.PatternFillColorStyle);
                _initialColor = firstPattern.PatternFillColor;
                _initialIsStriped = firstPattern.PatternFillStriped;
                // Nothing is notified here because the window has not bound to this object yet.
                SetStyleAndColorOnly(_initialUseOption, _initialColor, _initialIsStriped);
            }
        }

        /// <summary>
        /// This resource comes from Quaneren.Core.Properties, not from the PatternSmith resources
        /// the other sections use.
        /// </summary>
        public string Header => Resources.Pattern;

        public override IEnumerable<FillColorUseOption> UseOptions => _useOptions;

        protected override FillColorUseOption InitialUseOption => _initialUseOption;

        protected override HSLColor InitialColor => _initialColor;

        protected override bool InitialIsStriped => _initialIsStriped;
    }
}
