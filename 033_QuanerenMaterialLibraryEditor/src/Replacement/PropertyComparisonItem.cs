/*
 * Holds one property's workspace and library values as text for side-by-side display, flagging
 * rows whose text differs.
 */
using System.Windows;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.MaterialLibrary.Editor.Replacement
{
public class PropertyComparisonItem
{
public PropertyComparisonItem(
            string propertyName,
            string workspaceValue,
            string libraryValue)
{
PropertyName = propertyName;
WorkspaceValue = workspaceValue;
LibraryValue = libraryValue;
}

public string PropertyName { get; }

public string WorkspaceValue { get; }

public string LibraryValue { get; }

/// <summary>
/// The ordinal comparison is case-sensitive and purely textual, so "1.0" and "1.00" count as
/// changed.
/// </summary>
public bool IsChanged => string.CompareOrdinal(WorkspaceValue, LibraryValue) != 0;
public Visibility WarningVisibility => IsChanged ? Visibility.Visible : Visibility.Hidden;
}
}
