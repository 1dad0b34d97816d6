/*
 * View model for a modal window that asks how to resolve library conflicts. It exposes the three
 * ResolveLibraryConflictOption choices as radio-style booleans over a single Option value. Show
 * returns whether the user confirmed, along with the Option selected when the window closed.
 */
using System.Windows;
using Quaneren.Core;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.MaterialLibrary.Editor.Replacement
{
[System.Reflection.Obfuscation(Exclude=true)]
public class ResolveLibraryConflictsDialog : ObservableObject
{
public ResolveLibraryConflictsDialog(ResolveLibraryConflictOption option, string groupPath, int conflictCount)
{
Option = option;
GroupPath = groupPath;
ConflictCount = conflictCount;
}

public static (bool, ResolveLibraryConflictOption) Show(ResolveLibraryConflictOption option, string groupPath, int conflictCount)
{
var vm = new ResolveLibraryConflictsDialog(option, groupPath, conflictCount);
var dlg = new ResolveLibraryConflictsWindow
{
DataContext = vm,
Owner = Application.Current.MainWindow,
WindowStartupLocation = WindowStartupLocation.CenterOwner,
};
// The ?? false turns a null dialog result into false. Only the continue button sets true, and
// Option is returned either way.
return (dlg.ShowDialog() ?? false, vm.Option);
}

public ResolveLibraryConflictOption Option { get; set; }

public bool IsOverrideAndMaintainGroup
{
get => Option == ResolveLibraryConflictOption.OverrideAndMaintainGroup;
set
{
// The assigned value is not read, so any assignment selects this option. All three notifications
// are raised so that every radio button re-reads its state.
Option = ResolveLibraryConflictOption.OverrideAndMaintainGroup;
RaisePropertyChanged(() => IsOverrideAndMaintainGroup);
RaisePropertyChanged(() => IsOverrideAndChangeGroup);
RaisePropertyChanged(() => IsManuallyCompare);
}
}

public bool IsOverrideAndChangeGroup
{
get => Option == ResolveLibraryConflictOption.OverrideAndChangeGroup;
set
{
Option = ResolveLibraryConflictOption.OverrideAndChangeGroup;
RaisePropertyChanged(() => IsOverrideAndMaintainGroup);
RaisePropertyChanged(() => IsOverrideAndChangeGroup);
RaisePropertyChanged(() => IsManuallyCompare);
}
}

public bool IsManuallyCompare
{
get => Option == ResolveLibraryConflictOption.ManuallyCompare;
set
{
Option = ResolveLibraryConflictOption.ManuallyCompare;
RaisePropertyChanged(() => IsOverrideAndMaintainGroup);
RaisePropertyChanged(() => IsOverrideAndChangeGroup);
RaisePropertyChanged(() => IsManuallyCompare);
}
}
public string GroupPath { get; }
public int ConflictCount { get; }
}
}
