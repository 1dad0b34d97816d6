/*
 * Edits the repeat count and selvage of several selected single-stripe patterns together. Each
 * setter parses the text and, only on success, writes it to every item and calls
 * OnPropertyChanged. Bindings then re-read the derived, read-only RepeatWidth and Offset.
 */
using System.Collections.Generic;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials.Patterns;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns
{
public class MultiSingleStripesPatternsContext : MultiPatternsContext<SingleStripes>
{
public MultiSingleStripesPatternsContext(ITemplateItem parent, IReadOnlyList<SingleStripes> items) : base(parent, items)
{
}

public string NumberOfRepeats
{
// "F0" shows the integer count without decimals.
get => GetAggregatedString(GetAggregatedProperty<int>(i => i.NumberOfRepeats, IntExtensions.NotSame, IntExtensions.NotSame), "F0");
set
{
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

/// <summary>
/// These derived values have no setter and change only when an input setter succeeds.
/// </summary>
public string RepeatWidth => GetAggregatedString(GetAggregatedProperty<double>(i => i.RepeatWidth, DoubleExtensions.NotSame, DoubleExtensions.NotSame));
public string Offset => GetAggregatedString(GetAggregatedProperty<double>(i => i.Offset, DoubleExtensions.NotSame, DoubleExtensions.NotSame));

protected override void OnPropertyChanged()
{
RaisePropertyChanged(() => RepeatWidth);
RaisePropertyChanged(() => Offset);
}
}
}
