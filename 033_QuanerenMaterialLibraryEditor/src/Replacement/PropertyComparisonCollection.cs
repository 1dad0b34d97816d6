/*
 * Builds the ordered rows shown in the comparison grid, each holding a localized label, the
 * workspace template's value and the library template's value as display strings. GetItems lazily
 * yields the shared material rows first, then, for rolls, the pattern name and width, and then
 * pattern-specific rows only when both rolls use exactly the same pattern type. Build runs that
 * iterator once to completion and wraps the resulting list, so each collection is a fixed snapshot
 * of both templates at build time. Each row formats both values the same way, so its two strings
 * can be compared side by side.
 */
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.MaterialLibrary.Editor.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Quaneren.MaterialLibrary.Editor.Replacement
{
    /// <summary>
    /// Read-only so consumers can filter and display the rows but not add or remove them; a new
    /// instance is built for each template pair.
    /// </summary>
    public class PropertyComparisonCollection : ReadOnlyCollection<PropertyComparisonItem>
    {
        public PropertyComparisonCollection(IList<PropertyComparisonItem> list) : base(list)
        {
        }

        /// <summary>
        /// Maps a pattern to its localized display name by testing types in order, and the first
        /// matching test wins. Any other pattern type throws NotSupportedException, which surfaces
        /// when Build enumerates the rows. A new pattern class therefore needs a branch here as
        /// well as a matching case in GetItems.
        /// </summary>
        private static string GetMaterialPatternName(MaterialPattern pattern)
        {
            if (pattern is SolidMaterialPattern) return Resources.Solid;
            else if (pattern is SingleStripeMaterialPattern) return Resources.SingleStripes;
            else if (pattern is AlternatingStripeMaterialPattern) return Resources.AlternatingStripes;
            else if (pattern is VerticalStripeMaterialPattern) return Resources.VerticalStripes;
            else if (pattern is PlaidMaterialPattern) return Resources.Plaid;
            else throw new System.NotSupportedException("Type not supported.");
        }

        /// <summary>
        /// Rows specific to single stripes. Both arguments must be single-stripe patterns, which
        /// GetItems guarantees by comparing exact types first. Values use the current culture, so
        /// 1.5 appears as "1,5" under a comma-decimal culture, the same way on both sides.
        /// </summary>
        private static IEnumerable<PropertyComparisonItem> GetSingleStripeComparisonPropertyItems(
            SingleStripeMaterialPattern workspacePattern, SingleStripeMaterialPattern libraryPattern)
        {
            yield return new PropertyComparisonItem(Resources.Selvage, workspacePattern.Selvage.ToString(CultureInfo.CurrentCulture), libraryPattern.Selvage.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.Offset, workspacePattern.Offset.ToString(CultureInfo.CurrentCulture), libraryPattern.Offset.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.NumberOfRepeats, workspacePattern.NumberOfRepeats.ToString(CultureInfo.CurrentCulture), libraryPattern.NumberOfRepeats.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.RepeatWidth, workspacePattern.RepeatWidth.ToString(CultureInfo.CurrentCulture), libraryPattern.RepeatWidth.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Yields the same first four rows as the single-stripe list, in the same order, and then
        /// adds the two edge-to-repeat distances.
        /// </summary>
        private static IEnumerable<PropertyComparisonItem> GetAlternatingStripeComparisonPropertyItems(
            AlternatingStripeMaterialPattern workspacePattern, AlternatingStripeMaterialPattern libraryPattern)
        {
            yield return new PropertyComparisonItem(Resources.Selvage, workspacePattern.Selvage.ToString(CultureInfo.CurrentCulture), libraryPattern.Selvage.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.Offset, workspacePattern.Offset.ToString(CultureInfo.CurrentCulture), libraryPattern.Offset.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.NumberOfRepeats, workspacePattern.NumberOfRepeats.ToString(CultureInfo.CurrentCulture), libraryPattern.NumberOfRepeats.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.RepeatWidth, workspacePattern.RepeatWidth.ToString(CultureInfo.CurrentCulture), libraryPattern.RepeatWidth.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.LowerEdgeToRepeat, workspacePattern.LowerEdgeToRepeat.ToString(CultureInfo.CurrentCulture), libraryPattern.LowerEdgeToRepeat.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.UpperEdgeToRepeat, workspacePattern.UpperEdgeToRepeat.ToString(CultureInfo.CurrentCulture), libraryPattern.UpperEdgeToRepeat.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Vertical stripes compare only the horizontal offset and horizontal repeat width.
        /// </summary>
        private static IEnumerable<PropertyComparisonItem> GetVerticalStripeComparisonPropertyItems(
            VerticalStripeMaterialPattern workspacePattern, VerticalStripeMaterialPattern libraryPattern)
        {
            yield return new PropertyComparisonItem(Resources.HorizontalOffset, workspacePattern.HorizontalOffset.ToString(CultureInfo.CurrentCulture), libraryPattern.HorizontalOffset.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.HorizontalRepeatWidth, workspacePattern.HorizontalRepeatWidth.ToString(CultureInfo.CurrentCulture), libraryPattern.HorizontalRepeatWidth.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Plaid yields the same two horizontal rows as vertical stripes, then adds the vertical
        /// offset and vertical repeat width after them.
        /// </summary>
        private static IEnumerable<PropertyComparisonItem> GetPlaidStripeComparisonPropertyItems(
            PlaidMaterialPattern workspacePattern, PlaidMaterialPattern libraryPattern)
        {
            yield return new PropertyComparisonItem(Resources.HorizontalOffset, workspacePattern.HorizontalOffset.ToString(CultureInfo.CurrentCulture), libraryPattern.HorizontalOffset.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.HorizontalRepeatWidth, workspacePattern.HorizontalRepeatWidth.ToString(CultureInfo.CurrentCulture), libraryPattern.HorizontalRepeatWidth.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.VerticalOffset, workspacePattern.VerticalOffset.ToString(CultureInfo.CurrentCulture), libraryPattern.VerticalOffset.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.VerticalRepeatWidth, workspacePattern.VerticalRepeatWidth.ToString(CultureInfo.CurrentCulture), libraryPattern.VerticalRepeatWidth.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Runs only when enumerated, and each yield produces one row in display order; both
        /// templates must be non-null because every row reads their members directly. Two non-roll
        /// templates, or a roll against a non-roll, yield exactly the 12 shared rows. Two rolls add
        /// 2 more, plus 0, 4, 6, 2 or 4 for solid, single-stripe, alternating, vertical-stripe or
        /// plaid when the types match. For example, two alternating-stripe rolls yield 12 + 2 + 6 =
        /// 20 rows.
        /// </summary>
        private static IEnumerable<PropertyComparisonItem> GetItems(MaterialTemplate workspaceTemplate, MaterialTemplate libraryTemplate)
        {
            yield return new PropertyComparisonItem(Resources.Name, workspaceTemplate.FriendlyName, libraryTemplate.FriendlyName);
            yield return new PropertyComparisonItem(Resources.UniqueId, workspaceTemplate.MaterialId, libraryTemplate.MaterialId);
            yield return new PropertyComparisonItem(Resources.Color, workspaceTemplate.Color.ToRGBHexString(), libraryTemplate.Color.ToRGBHexString());
            yield return new PropertyComparisonItem(Resources.Cost, workspaceTemplate.Cost.ToString(CultureInfo.CurrentCulture), libraryTemplate.Cost.ToString(CultureInfo.CurrentCulture));
            yield return new PropertyComparisonItem(Resources.Unit, workspaceTemplate.Unit.ToString(), libraryTemplate.Unit.ToString());
            yield return new PropertyComparisonItem(Resources.CopySpacing, workspaceTemplate.CopySpacing.ToString(), libraryTemplate.CopySpacing.ToString());
            yield return new PropertyComparisonItem(Resources.EdgeSpacing, workspaceTemplate.EdgeSpacing.ToString(), libraryTemplate.EdgeSpacing.ToString());
            yield return new PropertyComparisonItem(Resources.MaximumCutSpeed, workspaceTemplate.MaxCutSpeed.ToString(), libraryTemplate.MaxCutSpeed.ToString());
            yield return new PropertyComparisonItem(Resources.MaximumMarkSpeed, workspaceTemplate.MaxPlotSpeed.ToString(), libraryTemplate.MaxPlotSpeed.ToString());
            // Power values come from each template's nested PowerSettings, and the minimum and
            // maximum rows appear even when power settings are disabled.
            yield return new PropertyComparisonItem(Resources.EnablePowerSettings, workspaceTemplate.PowerSettings.EnablePowerSettings.ToString(), libraryTemplate.PowerSettings.EnablePowerSettings.ToString());
            yield return new PropertyComparisonItem(Resources.MinimumPower, workspaceTemplate.PowerSettings.MinimumPower.ToString(), libraryTemplate.PowerSettings.MinimumPower.ToString());
            yield return new PropertyComparisonItem(Resources.MaximumPower, workspaceTemplate.PowerSettings.MaximumPower.ToString(), libraryTemplate.PowerSettings.MaximumPower.ToString());

            // add after the common properties to preserve the order of the base properties independent of of the derived ones
            if (workspaceTemplate is RollTemplate workspaceRoll && libraryTemplate is RollTemplate libraryRoll)
            {
                // Both rolls are named through GetMaterialPatternName, so an unsupported pattern
                // type on either side throws at this row.
                yield return new PropertyComparisonItem(Resources.Pattern, GetMaterialPatternName(workspaceRoll.Pattern), GetMaterialPatternName(libraryRoll.Pattern));
                yield return new PropertyComparisonItem(Resources.Width, workspaceRoll.Pattern.Width.ToString(), libraryRoll.Pattern.Width.ToString()); // use exact comparison because the width may have changed within the roll instance

                // determine if we should compare non-base properties
                if (!workspaceRoll.Pattern.GetType().Equals(libraryRoll.Pattern.GetType())) yield break; // return (not continue) if we aren't dealing with the same type

                // compare all stripe properties
                switch (workspaceRoll.Pattern)
                {
                    // Solid patterns add nothing beyond the pattern name and width rows.
                    case SolidMaterialPattern _:
                        break;
                    // The cast of the library pattern succeeds because the exact-type check above
                    // already stopped for mismatched types. Without that check, a single-stripe
                    // workspace roll compared against a plaid library roll would throw
                    // InvalidCastException here.
                    case SingleStripeMaterialPattern spattern:
                        foreach (var item in GetSingleStripeComparisonPropertyItems(spattern, (SingleStripeMaterialPattern)libraryRoll.Pattern))
                            yield return item;
                        break;
                    case AlternatingStripeMaterialPattern apattern:
                        foreach (var item in GetAlternatingStripeComparisonPropertyItems(apattern, (AlternatingStripeMaterialPattern)libraryRoll.Pattern))
                            yield return item;
                        break;
                    case VerticalStripeMaterialPattern vpattern:
                        foreach (var item in GetVerticalStripeComparisonPropertyItems(vpattern, (VerticalStripeMaterialPattern)libraryRoll.Pattern))
                            yield return item;
                        break;
                    case PlaidMaterialPattern p:
                        foreach (var item in GetPlaidStripeComparisonPropertyItems(p, (PlaidMaterialPattern)libraryRoll.Pattern))
                            yield return item;
                        break;
                }
            }
        }

        /// <summary>
        /// ToList runs the whole iterator now, so a NotSupportedException or a null template shows
        /// up at build time rather than when the grid first reads the rows.
        /// </summary>
        public static PropertyComparisonCollection Build(MaterialTemplate workspaceTemplate, MaterialTemplate libraryTemplate)
        {
            return new PropertyComparisonCollection(GetItems(workspaceTemplate, libraryTemplate).ToList());
        }
    }
}
