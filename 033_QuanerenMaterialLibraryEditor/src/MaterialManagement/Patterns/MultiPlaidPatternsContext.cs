/*
 * Edits plaid repeat widths and offsets in both directions across several selected patterns at
 * once. Getters pass the aggregated value of all items to GetAggregatedString. Setters parse the
 * text and write it to every item with SetMultipleProperties. No setter here raises a
 * property-changed notification.
 */
using System.Collections.Generic;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials.Patterns;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns
{
public class MultiPlaidPatternsContext : MultiPatternsContext<Plaids>
{
public MultiPlaidPatternsContext(ITemplateItem parent, IReadOnlyList<Plaids> items) : base(parent, items)
{
}

public string HorizontalRepeatWidth
{
get => GetAggregatedString(GetAggregatedProperty<double>(i => i.HorizontalRepeatWidth, DoubleExtensions.NotSame, DoubleExtensions.NotSame));
set
{
// Text that does not parse is dropped without notice, leaving all items as they were.
if (DoubleExtensions.TryParse(value, out var result))
{
SetMultipleProperties(i => i.HorizontalRepeatWidth, result);
}
}
}
public string HorizontalOffset
{
get => GetAggregatedString(GetAggregatedProperty<double>(i => i.HorizontalOffset, DoubleExtensions.NotSame, DoubleExtensions.NotSame));
set
{
if (DoubleExtensions.TryParse(value, out var result))
{
SetMultipleProperties(i => i.HorizontalOffset, result);
}
}
}

/// <summary>
/// The vertical values follow the same parse-then-write path as the horizontal pair above.
/// </summary>
public string VerticalRepeatWidth
{
get => GetAggregatedString(GetAggregatedProperty<double>(i => i.VerticalRepeatWidth, DoubleExtensions.NotSame, DoubleExtensions.NotSame));
set
{
if (DoubleExtensions.TryParse(value, out var result))
{
SetMultipleProperties(i => i.VerticalRepeatWidth, result);
}
}
}
public string VerticalOffset
{
get => GetAggregatedString(GetAggregatedProperty<double>(i => i.VerticalOffset, DoubleExtensions.NotSame, DoubleExtensions.NotSame));
set
{
if (DoubleExtensions.TryParse( value, out var result))
{
SetMultipleProperties(i => i.VerticalOffset, result);
}
}
}
}
}
