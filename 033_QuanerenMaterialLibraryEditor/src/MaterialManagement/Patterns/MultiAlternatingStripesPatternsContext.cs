/*
 * Edits one alternating-stripes property set across several selected patterns at once. Each getter
 * reads the aggregated value of all items and passes it to GetAggregatedString as text. Each
 * string setter parses the text and, only when parsing succeeds, writes the value to every item
 * through SetMultipleProperties. Setters that change an input then call OnPropertyChanged, which
 * raises notifications for the read-only derived values RepeatWidth and both stripe offsets.
 */
using System.Collections.Generic;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials.Patterns;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns
{
public class MultiAlternatingStripesPatternsContext : MultiPatternsContext<AlternatingStripes>
{
public MultiAlternatingStripesPatternsContext(ITemplateItem parent, IReadOnlyList<AlternatingStripes> items) : base(parent, items)
{
}

public string NumberOfRepeats
{
// The "F0" format is passed for the integer repeat count, so it is shown with no decimal places.
get => GetAggregatedString(GetAggregatedProperty<int>(i => i.NumberOfRepeats, IntExtensions.NotSame, IntExtensions.NotSame), "F0");
set
{
// Text that does not parse leaves every item unchanged and raises no notification.
if (IntExtensions.TryParse(value, out var result))
{
SetMultipleProperties(i => i.NumberOfRepeats, result);
OnPropertyChanged();
}
}
}

public string Selvage
{
get => GetAggregatedString(GetAggregatedProperty<double>(i => i.Selvage, DoubleExtensions.NotSame, DoubleExtensions.NotSame));
set
{
if (DoubleExtensions.TryParse(value, out var result))
{
SetMultipleProperties(i => i.Selvage, result);
OnPropertyChanged();
}
}
}

public string NearEdge
{
get => GetAggregatedString(GetAggregatedProperty<double>(i => i.NearEdge, DoubleExtensions.NotSame, DoubleExtensions.NotSame));
set
{
if (DoubleExtensions.TryParse(value, out var result))
{
SetMultipleProperties(i => i.NearEdge, result);
OnPropertyChanged();
}
}
}

public string FarEdge
{
get => GetAggregatedString(GetAggregatedProperty<double>(i => i.FarEdge, DoubleExtensions.NotSame, DoubleExtensions.NotSame));
set
{
if (DoubleExtensions.TryParse(value, out var result))
{
SetMultipleProperties(i => i.FarEdge, result);
OnPropertyChanged();
}
}
}

/// <summary>
/// Read-only, and refreshed only through OnPropertyChanged after an input setter succeeds.
/// </summary>
public string RepeatWidth => GetAggregatedString(GetAggregatedProperty<double>(i => i.RepeatWidth, DoubleExtensions.NotSame, DoubleExtensions.NotSame));
public double PrimaryStripeOffset => GetAggregatedProperty<double>(i => i.PrimaryStripeOffset, DoubleExtensions.NotSame, DoubleExtensions.NotSame);
public double SecondaryStripeOffset => GetAggregatedProperty<double>(i => i.SecondaryStripeOffset, DoubleExtensions.NotSame, DoubleExtensions.NotSame);

public StripeOffsetPreference StripeOffsetPreference
{
get => GetAggregatedProperty<StripeOffsetPreference>(i => i.StripeOffsetPreference, StripeOffsetPreferenceExtensions.NotSame, StripeOffsetPreferenceExtensions.NotSame);
set
{
// Unlike the string setters, this one raises only its own notification and does not call
// OnPropertyChanged.
SetMultipleProperties(i => i.StripeOffsetPreference, value);
RaisePropertyChanged(() => StripeOffsetPreference);
}
}

protected override void OnPropertyChanged()
{
RaisePropertyChanged(() => RepeatWidth);
RaisePropertyChanged(() => PrimaryStripeOffset);
RaisePropertyChanged(() => SecondaryStripeOffset);
}

}
}
