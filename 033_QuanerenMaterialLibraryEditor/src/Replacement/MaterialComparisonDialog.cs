/*
 * View model for a modal window that shows a library material beside a workspace material and
 * records the user's choice. Show creates the view model, opens MaterialComparisonWindow over the
 * main window and, after ShowDialog returns, hands back Result. Each keep command replaces Result
 * and raises CloseRequested. If the window closes any other way, the default Result with
 * IsContinuing false is returned. The choice between replacing in the source group or the
 * destination group lives in one application setting, so it persists between dialogs.
 */
using System;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Controls;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.MaterialLibrary.Editor.Replacement
{
public class MaterialComparisonResult
{
public MaterialComparisonResult(bool isContinuing, bool isRepeating, MaterialComparisonReplaceOption replaceOption, MaterialComparisonKeepOption keepOption)
{
IsContinuing = isContinuing;
IsRepeating = isRepeating;
ReplaceOption = replaceOption;
KeepOption = keepOption;
}

public bool IsContinuing { get; }

public bool IsRepeating { get; }

public MaterialComparisonReplaceOption ReplaceOption { get; }

public MaterialComparisonKeepOption KeepOption { get; }
}

[System.Reflection.Obfuscation(Exclude=true)]
public class MaterialComparisonDialog : ObservableObject
{
private RelayCommand _keepWorkspaceMaterialCommand;
private RelayCommand _keepLibraryMaterialCommand;

public event EventHandler<CloseWindowEventArgs> CloseRequested;

/// <summary>
/// Default result: not continuing, with no replace option and no keep option.
/// </summary>
public MaterialComparisonResult Result { get; private set; } = new MaterialComparisonResult(false, false, MaterialComparisonReplaceOption.None, MaterialComparisonKeepOption.None);
public MaterialComparisonDialog(MaterialTemplate libraryTemplate, MaterialTemplate workspaceTemplate, string sourceGroupPath, string destinationGroupPath, int remainingMaterialCount)
{
LibraryTemplate = libraryTemplate;
WorkspaceTemplate = workspaceTemplate;
SourceGroupPath = sourceGroupPath;
DestinationGroupPath = destinationGroupPath;
RemainingMaterialCount = remainingMaterialCount;
// Runs after the template properties are assigned because it reads them. The workspace template is
// passed first.
PropertyComparisonCollection = PropertyComparisonCollection.Build(WorkspaceTemplate, LibraryTemplate);
}

public static MaterialComparisonResult Show(MaterialTemplate libraryTemplate, MaterialTemplate workspaceTemplate, string sourceGroupPath, string destinationGroupPath, int remainingCount)
{
var vm = new MaterialComparisonDialog(libraryTemplate, workspaceTemplate, sourceGroupPath, destinationGroupPath, remainingCount);
var dlg = new MaterialComparisonWindow
{
DataContext = vm,
Owner = Application.Current.MainWindow,
WindowStartupLocation = WindowStartupLocation.CenterOwner,
};
dlg.ShowDialog();
return vm.Result;
}

public MaterialTemplate LibraryTemplate { get; }
public MaterialTemplate WorkspaceTemplate { get; }

public bool IsReplacingInSourceGroup
{
get { return AppSettings.Default.IsReplacingInSourceGroupForComparison; }
set
{
// Ignores false so that a radio button being unchecked cannot flip the shared setting. Only the
// newly selected button writes it.
if (!value) return;
AppSettings.Default.IsReplacingInSourceGroupForComparison = value;
// The paired property reads the same setting inverted, so its binding must be told to refresh.
RaisePropertyChanged(() => IsReplacingInDestinationGroup);
}
}

public bool IsReplacingInDestinationGroup
{
get { return !AppSettings.Default.IsReplacingInSourceGroupForComparison; }
set
{
if (!value) return;
AppSettings.Default.IsReplacingInSourceGroupForComparison = !value;
RaisePropertyChanged(() => IsReplacingInSourceGroup);
}
}
public string SourceGroupPath { get; }
public string DestinationGroupPath { get; }

public int RemainingMaterialCount { get; }
public bool IsRepeating { get; set; }
/// <summary>
/// Empty when nothing remains. For 3 remaining materials, the resource format receives 3.
/// </summary>
public string RepeatMessage => (RemainingMaterialCount <= 0) ? "" : string.Format(Properties.Resources.RepeatForRemainingMaterials, RemainingMaterialCount);
public Visibility RepeatVisibility => GetVisibility(RemainingMaterialCount > 0);

public PropertyComparisonCollection PropertyComparisonCollection { get; }

private void KeepWorkspaceMaterial()
{
// IsRepeating and the source/destination choice are read at the moment the button is pressed.
Result = new MaterialComparisonResult(true, IsRepeating, 
IsReplacingInSourceGroup ? MaterialComparisonReplaceOption.Source : MaterialComparisonReplaceOption.Destination,
MaterialComparisonKeepOption.KeepWorkspaceMaterial);
CloseRequested?.Invoke(this,new CloseWindowEventArgs(true));
}
/// <summary>
/// Created on first access and cached, so bindings get the same command instance each time.
/// </summary>
public RelayCommand KeepWorkspaceMaterialCommand => _keepWorkspaceMaterialCommand ?? (_keepWorkspaceMaterialCommand = new RelayCommand(KeepWorkspaceMaterial));

private void KeepLibraryMaterial()
{
Result = new MaterialComparisonResult(true, IsRepeating,
IsReplacingInSourceGroup ? MaterialComparisonReplaceOption.Source : MaterialComparisonReplaceOption.Destination,
MaterialComparisonKeepOption.KeepLibraryMaterial);
CloseRequested?.Invoke(this, new CloseWindowEventArgs(true));
}
public RelayCommand KeepLibraryMaterialCommand => _keepLibraryMaterialCommand ?? (_keepLibraryMaterialCommand = new RelayCommand(KeepLibraryMaterial));
}
}
