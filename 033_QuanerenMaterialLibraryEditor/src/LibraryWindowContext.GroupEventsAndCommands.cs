  /*
   * Keeps the library editor's group tree and material list in step with a material-library server
   * reached over a named pipe. Tree-item events and window commands become ServerApi requests that
   * carry backslash-joined group paths from GetMaterialGroupPath. Pipe callbacks deserialize
   * server messages and are handled on the dispatcher. They merge materials added from a workspace
   * into MaterialCollection and run the conflict dialogs, which send the conflicting ids back with
   * a chosen WorkspaceLibraryOption. Connect creates ServerApi, and disconnect or a broken
   * connection tears it down and clears the tree, unhooking every group's handlers first.
   */
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.IO;
  using System.Linq;
  using System.Threading;
  using System.Windows;
  using Quaneren.Common.UI;
  using Quaneren.Core;
  using Quaneren.Core.IO;
  using Quaneren.Core.Nesting.MaterialLibrary;
  using Quaneren.Core.Nesting.MaterialLibrary.Data;
  using Quaneren.MaterialLibrary.Editor.Grouping;
  using Quaneren.MaterialLibrary.Editor.LibraryManagement;
  using Quaneren.MaterialLibrary.Editor.Replacement;
  using Quaneren.Presentation.Core;
  using Quaneren.Presentation.Core.Behaviors;
  using Quaneren.Presentation.Core.Data;
  using GalaSoft.MvvmLight.CommandWpf;

  namespace Quaneren.MaterialLibrary.Editor
  {
      public partial class LibraryWindowContext : ObservableObject, IPanelContentHost, IScrollIntoViewDataContext
      {
          #region Private Methods

          /// <summary>
          /// Asks how to handle all conflicting ids at once, with OverrideAndChangeGroup
          /// preselected, then resubmits every id to the selected group with the matching
          /// WorkspaceLibraryOption. Cancelling the dialog sends nothing.
          /// SelectedWorkspaceApplicationItem and its SelectedWorkspaceItem must be non-null when
          /// an option is chosen.
          /// </summary>
          private void StartSolvingMaterialConflicts(ReadOnlyCollection<string> materialIds)
          {
              var (isSolving, option) = ResolveLibraryConflictsDialog.Show(ResolveLibraryConflictOption.OverrideAndChangeGroup, RemoveRootFromGroupPath(GetMaterialGroupPath(SelectedGroupItem)), materialIds.Count);
              if (!isSolving)
              {
                  return;
              }

              switch (option)
              {
                  case ResolveLibraryConflictOption.OverrideAndMaintainGroup:
                      ServerApi?.AddWorkspaceMaterialsToLibrary(SelectedWorkspaceApplicationItem.ApplicationPipeName, SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId, GetMaterialGroupPath(SelectedGroupItem), materialIds, WorkspaceLibraryOption.OverrideConflictsAndMaintainGroup);
                      break;
                  case ResolveLibraryConflictOption.OverrideAndChangeGroup:
                      ServerApi?.AddWorkspaceMaterialsToLibrary(SelectedWorkspaceApplicationItem.ApplicationPipeName, SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId, GetMaterialGroupPath(SelectedGroupItem), materialIds, WorkspaceLibraryOption.OverrideConflictsAndChangeGroup);
                      break;
                  case ResolveLibraryConflictOption.ManuallyCompare:
                      ServerApi?.AddWorkspaceMaterialsToLibrary(SelectedWorkspaceApplicationItem.ApplicationPipeName, SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId, GetMaterialGroupPath(SelectedGroupItem), materialIds, WorkspaceLibraryOption.ManuallyCompareEachConflict);
                      break;
                  default:
                      throw new ArgumentOutOfRangeException();
              }
          }

          /// <summary>
          /// Handles a workspace-add report in two independent steps: merging the new material rows
          /// into the visible list, then offering conflict resolution for ids the library already
          /// held.
          /// </summary>
          private void ReadMaterialAddedFromWorkspace(NamedPipeBase pipe, MaterialAddedFromWorkspaceData data)
          {
              LogLibraryChanges(data);

              var basicMaterialGroup = RootGroupItem.GetGroupFromPath(RemoveRootFromGroupPath(data.GroupPath));
              // Rows are merged only when the reported group resolves in the tree,
              // References(SelectedGroupItem) holds, and the payload is neither blank nor the
              // EmptyData marker.
              if (basicMaterialGroup != null && basicMaterialGroup.References(SelectedGroupItem) && !string.IsNullOrWhiteSpace(data.NewBasicMaterialData) && !data.NewBasicMaterialData.Equals(NamedPipeApiBase.EmptyData))
              {
                  // Cancelling the previous source before replacing it lets work still holding the
                  // old token see the cancellation. All rows of this batch share the new token.
                  _readMaterialsCts.Cancel();
                  _readMaterialsCts = new CancellationTokenSource();
                  // Each line is one material row whose id runs up to its first tab. A line
                  // without a tab makes IndexOf return -1, and Substring then throws.
                  var materialData = data.NewBasicMaterialData.Split('\n');
                  var token = _readMaterialsCts.Token;
                  _populatingCount = materialData.Length;
                  foreach (var item in materialData)
                  {
                      var materialId = item.Substring(0, item.IndexOf('\t'));

                      // foreach gives each iteration its own materialId, so every queued lambda
                      // sees its own row. Because lookup and removal run on the dispatcher, they
                      // see rows added by earlier lambdas of this batch.
                      Dispatch(() =>
                      {
                          // -1 is passed when the id is new. For an existing row, its old index is
                          // passed after removal: a row at index 3 is removed, and
                          // ProcessMaterialData receives 3.
                          var insertIndex = -1;
                          var existingBasicMaterial = MaterialCollection.FirstOrDefault(i => i.MaterialId.Equals(materialId));
                          if (existingBasicMaterial is not null)
                          {
                              insertIndex = MaterialCollection.IndexOf(existingBasicMaterial);
                              MaterialCollection.Remove(existingBasicMaterial);
                          }

                          ProcessMaterialData(item, token, insertIndex);
                      });
                  }
              }

              // The conflict dialog is shown only to a local client, and only when the server
              // reported ids that already existed.
              if (data.ExistingMaterialIds.Any() && data.ClientInformation.IsLocalConnection)
              {
                  Dispatch(() =>
                  {
                      StartSolvingMaterialConflicts(data.ExistingMaterialIds);
                  });
              }
          }

          /// <summary>
          /// Pipe entry point: deserializes the payload and pairs it with the handler above in the
          /// returned result.
          /// </summary>
          [NamedPipeApiMethod]
          private NamedPipeApiMethodResult ReadMaterialAddedFromWorkspace(NamedPipeBase pipe)
          {
              var data = pipe.ReadBytesAndDeserialize<MaterialAddedFromWorkspaceData>();
              return new NamedPipeApiMethodResult<MaterialAddedFromWorkspaceData>(ReadMaterialAddedFromWorkspace, data);
          }

          /// <summary>
          /// Resolves one conflict per call by comparing the library and workspace versions, then
          /// sends back what remains. Cancelling stops the chain without sending anything.
          /// </summary>
          private void RequestResolvingMaterialLibraryConflict(NamedPipeBase pipe, RequestResolvingMaterialLibraryConflictData data)
          {
              var result = MaterialComparisonDialog.Show(data.LibraryTemplate, data.WorkspaceTemplate, RemoveRootFromGroupPath(data.SourceGroupPath), RemoveRootFromGroupPath(data.DestinationGroupPath), data.RemainingMaterialIds.Count);
              if (!result.IsContinuing)
              {
                  return;
              }

              switch (result.KeepOption)
              {
                  // When the library version is kept and "repeat" is chosen, or nothing remains,
                  // nothing is sent. The remaining ids are therefore not resubmitted.
                  case MaterialComparisonKeepOption.KeepLibraryMaterial:
                      if (!data.RemainingMaterialIds.Any() || result.IsRepeating)
                      {
                          break;
                      }

                      // The remaining ids go back under ManuallyCompareEachConflict, so each one
                      // is handled one at a time.
                      ServerApi?.AddWorkspaceMaterialsToLibrary(SelectedWorkspaceApplicationItem.ApplicationPipeName, SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId, data.DestinationGroupPath, data.RemainingMaterialIds, WorkspaceLibraryOption.ManuallyCompareEachConflict);
                      break;
                  case MaterialComparisonKeepOption.KeepWorkspaceMaterial:
                      // Destination moves the workspace material into the destination group. Any
                      // other replace option keeps its current group.
                      var option = result.ReplaceOption == MaterialComparisonReplaceOption.Destination ? WorkspaceLibraryOption.OverrideConflictsAndChangeGroup : WorkspaceLibraryOption.OverrideConflictsAndMaintainGroup;

                      // Repeating applies the same option to the current id and every remaining id
                      // in one call. Otherwise the current id is sent alone and the rest go back
                      // for manual comparison.
                      if (result.IsRepeating)
                      {
                          ServerApi?.AddWorkspaceMaterialsToLibrary(SelectedWorkspaceApplicationItem.ApplicationPipeName, SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId, data.DestinationGroupPath, data.RemainingMaterialIds.Concat(new[] { data.WorkspaceTemplate.MaterialId }), option);
                      }
                      else
                      {
                          ServerApi?.AddWorkspaceMaterialsToLibrary(SelectedWorkspaceApplicationItem.ApplicationPipeName, SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId, data.DestinationGroupPath, new[] { data.WorkspaceTemplate.MaterialId }, option);
                          if (!data.RemainingMaterialIds.Any())
                          {
                              break;
                          }

                          ServerApi?.AddWorkspaceMaterialsToLibrary(SelectedWorkspaceApplicationItem.ApplicationPipeName, SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId, data.DestinationGroupPath, data.RemainingMaterialIds, WorkspaceLibraryOption.ManuallyCompareEachConflict);
                      }

                      break;
              }
          }

          /// <summary>
          /// Pipe entry point: deserializes the conflict request and pairs it with its handler in
          /// the returned result.
          /// </summary>
          [NamedPipeApiMethod]
          private NamedPipeApiMethodResult RequestResolvingMaterialLibraryConflict(NamedPipeBase pipe)
          {
              var data = pipe.ReadBytesAndDeserialize<RequestResolvingMaterialLibraryConflictData>();
              return new NamedPipeApiMethodResult<RequestResolvingMaterialLibraryConflictData>(RequestResolvingMaterialLibraryConflict, data);
          }

          /// <summary>
          /// Subscribes to pipe events before creating ServerApi, then starts the handshake. The
          /// API is built with the UI dispatcher and AddPipeEvent.
          /// </summary>
          private void ClientContext_Connected(object sender, EventArgs e)
          {
              ClientContext.Pipe.EventReported += Pipe_EventReported;

              ServerApi = new MaterialLibraryServerApi(Application.Current.Dispatcher, this, Pipe, AddPipeEvent);
              ServerApi.BeginApiHandshake();
          }

          /// <summary>
          /// Unhooks handlers from the whole old tree before dropping RootGroupItem, so no detached
          /// group can call back into this context. Setting SelectedGroupItem to null last lets its
          /// setter clear the material list and refresh command states.
          /// </summary>
          private void ClearGroupsAndMaterials()
          {
              ConsolidationContext.IsShowingTexturePicker = false;
              RegisterGroupEvents(RootGroupItem, false, true);

              RootGroupItem = null;
              RaisePropertyChanged(() => RootGroupItem);

              ClearMaterialCollection();
              ClearWorkspaceMaterialTemplateCollection();
              WorkspaceApplicationItems.Clear();
              RaisePropertyChanged(() => HasWorkspaceApplicationItems);

              SelectedGroupItem = null;
          }

          /// <summary>
          /// ServerApi is cleaned up and nulled before the early returns, so no request can reach
          /// the closed pipe. Nothing is cleared during shutdown, and on a broken pipe the tree is
          /// not cleared here.
          /// </summary>
          private void ClientContext_Disconnected(object sender, NamedPipeDisconnectedEventArgs e)
          {
              ServerApi?.Cleanup();
              ServerApi = null;

              ClientContext.Pipe.EventReported -= Pipe_EventReported;

              if (_isShuttingDown) { return; }
              if (!e.IsPipeBroken)
              {
                  ClearGroupsAndMaterials();
              }
          }

          private void ClientContext_ConnectionBroken(object sender, EventArgs e)
          {
              UniformMessageBox.ShowError(Properties.Resources.ConnectionToServerLoss, MessageBoxButton.OK);

              // The clear is queued at ApplicationIdle priority, so it runs only after
              // higher-priority dispatcher work already pending.
              Application.Current.Dispatcher.BeginInvoke(new Action(() =>
              {
                  ClearGroupsAndMaterials();
              }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
          }

          private void MaterialGroupItem_AddGroupRequested(object sender, EventArgs e)
          {
              var group = (MaterialGroupItem)sender;
              AddGroup(group);
          }

          private void MaterialGroupItem_RemoveGroupRequested(object sender, EventArgs e)
          {
              var group = (MaterialGroupItem)sender;
              RemoveGroup(group);
          }

          /// <summary>
          /// Makes the group the selection if it is not already, then runs Export.
          /// </summary>
          private void MaterialGroupItem_ExportGroupRequested(object sender, EventArgs e)
          {
              var group = (MaterialGroupItem)sender;
              if (!group.IsSelected)
              {
                  group.IsSelected = true;
              }

              Export();
          }

          private void MaterialGroupItem_AddMaterialRequested(object sender, EventArgs e)
          {
              var group = (MaterialGroupItem)sender;
              var path = GetMaterialGroupPath(group);
              ServerApi?.AddMaterialTemplate(path);
          }

          private void MaterialGroupItem_MoveToRootRequested(object sender, EventArgs e)
          {
              var group = (MaterialGroupItem)sender;
              var path = GetMaterialGroupPath(group);
              ServerApi?.MoveMaterialGroupToRoot(path);
          }

          private void MaterialGroupItem_GroupAdded(object sender, MaterialGroupItemEventArgs e)
          {
              RegisterGroupEvents(e.Item, true);
          }

          /// <summary>
          /// Moves the selection to a sibling when the selected group is removed. Example: removing
          /// index 0 of three selects the new index 0. Removing index 2 of three leaves two
          /// siblings, 2 &lt; 2 fails, and the last one is selected.
          /// </summary>
          private void MaterialGroupItem_GroupRemoved(object sender, MaterialGroupItemEventArgs e)
          {
              RegisterGroupEvents(e.Item, false);
              if (e.Item.IsSelected)
              {
                  var parent = e.Item.Parent;
                  if (e.Index < parent.Groups.Count)
                  {
                      parent.Groups[e.Index].IsSelected = true;
                  }
                  else if (parent.Groups.Count > 0)
                  {
                      parent.Groups.Last().IsSelected = true;
                  }
              }
          }

          private void MaterialGroupItem_SetAsDefaultRequested(object sender, EventArgs e)
          {
              var group = (MaterialGroupItem)sender;
              var path = GetMaterialGroupPath(group);
              ServerApi?.SetDefaultMaterialGroup(path);
          }

          /// <summary>
          /// Acts only when renaming ends with a new, non-blank name. The group already carries its
          /// new name, so the server path is built from the parent path plus OldName.
          /// </summary>
          private void MaterialGroupItem_IsRenamingChanged(object sender, MaterialGroupItemRenamingChangedEventArgs e)
          {
              var group = (MaterialGroupItem)sender;
              if (group.IsRenaming || e.OldName.Equals(e.NewName) || string.IsNullOrWhiteSpace(e.NewName)) { return; }
              var path = GetMaterialGroupPath(group.Parent) + "\\" + e.OldName;
              ServerApi?.RenameMaterialGroup(path, e.NewName);
          }

          private void MaterialGroupItem_MaterialGroupItemDropped(object sender, MaterialGroupItemDroppedEventArgs e)
          {
              ServerApi?.MoveMaterialGroup(GetMaterialGroupPath(e.SourceGroup), GetMaterialGroupPath(e.DestinationGroup));
          }

          /// <summary>
          /// Sends a single dropped template to the target group. The texture picker is closed
          /// first.
          /// </summary>
          private void MaterialGroupItem_MaterialTemplateItemDropped(object sender, MaterialTemplateItemEventArgs e)
          {
              ConsolidationContext.IsShowingTexturePicker = false;

              var group = (MaterialGroupItem)sender;
              var path = GetMaterialGroupPath(group);
              ServerApi?.MoveMaterialTemplates(new[] { e.Item.Template.MaterialId }, path);
          }

          private void MaterialGroupItem_MaterialTemplateItemCollectionDropped(object sender, MaterialTemplateItemCollectionEventArgs e)
          {
              ConsolidationContext.IsShowingTexturePicker = false;

              var group = (MaterialGroupItem)sender;
              var path = GetMaterialGroupPath(group);
              // The ids are a deferred Select over the dropped collection, so they are evaluated
              // by whatever enumerates them inside MoveMaterialTemplates.
              var ids = e.Collection.Select(i => i.Template.MaterialId);
              ServerApi?.MoveMaterialTemplates(ids, path);
          }

          /// <summary>
          /// Adds or removes all twelve group handlers on one item. With isProcessingSubgroups it
          /// also recurses through every descendant. The two lists must stay identical, or
          /// unsubscribing would leave handlers attached.
          /// </summary>
          private void RegisterGroupEvents(MaterialGroupItem item, bool register, bool isProcessingSubgroups = false)
          {
              if (item is null) { return; }

              if (register)
              {
                  item.AddGroupRequested += MaterialGroupItem_AddGroupRequested;
                  item.RemoveGroupRequested += MaterialGroupItem_RemoveGroupRequested;
                  item.ExportGroupRequested += MaterialGroupItem_ExportGroupRequested;
                  item.AddMaterialRequested += MaterialGroupItem_AddMaterialRequested;
                  item.MoveToRootRequested += MaterialGroupItem_MoveToRootRequested;
                  item.GroupAdded += MaterialGroupItem_GroupAdded;
                  item.GroupRemoved += MaterialGroupItem_GroupRemoved;
                  item.SetAsDefaultRequested += MaterialGroupItem_SetAsDefaultRequested;
                  item.IsRenamingChanged += MaterialGroupItem_IsRenamingChanged;
                  item.MaterialGroupItemDropped += MaterialGroupItem_MaterialGroupItemDropped;
                  item.MaterialTemplateItemDropped += MaterialGroupItem_MaterialTemplateItemDropped;
                  item.MaterialTemplateItemCollectionDropped += MaterialGroupItem_MaterialTemplateItemCollectionDropped;
              }
              else
              {
                  item.AddGroupRequested -= MaterialGroupItem_AddGroupRequested;
                  item.RemoveGroupRequested -= MaterialGroupItem_RemoveGroupRequested;
                  item.ExportGroupRequested -= MaterialGroupItem_ExportGroupRequested;
                  item.AddMaterialRequested -= MaterialGroupItem_AddMaterialRequested;
                  item.MoveToRootRequested -= MaterialGroupItem_MoveToRootRequested;
                  item.GroupAdded -= MaterialGroupItem_GroupAdded;
                  item.GroupRemoved -= MaterialGroupItem_GroupRemoved;
                  item.SetAsDefaultRequested -= MaterialGroupItem_SetAsDefaultRequested;
                  item.IsRenamingChanged -= MaterialGroupItem_IsRenamingChanged;
                  item.MaterialGroupItemDropped -= MaterialGroupItem_MaterialGroupItemDropped;
                  item.MaterialTemplateItemDropped -= MaterialGroupItem_MaterialTemplateItemDropped;
                  item.MaterialTemplateItemCollectionDropped -= MaterialGroupItem_MaterialTemplateItemCollectionDropped;
              }

              if (!isProcessingSubgroups) { return; }

              foreach (var group in item.Groups)
              {
                  RegisterGroupEvents(group, register, true);
              }
          }

          /// <summary>
          /// Builds the server-side path by joining "Root" and the names from group.Path with
          /// backslashes. If Path yields A then B, the result is "Root\A\B". A group without a
          /// parent returns RootGroupItem.Name.
          /// </summary>
          private string GetMaterialGroupPath(MaterialGroupItem group)
          {
              const string seperator = "\\";

              if (group is null)
              {
                  throw new ArgumentNullException(nameof(group));
              }

              if (group.Parent is null)
              {
                  return RootGroupItem.Name;
              }

              // Aggregate without a seed throws on an empty sequence, so Path must yield at least
              // one group for any non-root group.
              return "Root" + seperator + group.Path.Select(g => g.Name).Aggregate((n1, n2) => n1 + seperator + n2);
          }

          /// <summary>
          /// Always clears the list first, so deselecting leaves it empty. A selection asks the
          /// server with the current search text plus the saved search, sort and filter settings.
          /// </summary>
          private void GetMaterials()
          {
              ClearMaterialCollection();
              if (SelectedGroupItem is null)
              {
                  return;
              }

              ServerApi?.GetMaterials(GetMaterialGroupPath(SelectedGroupItem), _searchString, AppSettings.Default.SearchFields, AppSettings.Default.SearchSubgroups, IsSearchingSubgroupsEnabled, AppSettings.Default.SortBy, AppSettings.Default.SortOrder, AppSettings.Default.Filters);
          }

          #endregion // Private Methods
          #region Public Properties

          public MaterialGroupItem SelectedGroupItem
          {
              get { return _selectedGroupItem; }
              // Runs on every assignment, even one with an unchanged value. It closes the texture
              // picker, raises TotalSubgroupCount, refetches materials and re-evaluates every
              // command that depends on the selection.
              set
              {
                  ConsolidationContext.IsShowingTexturePicker = false;

                  Set(() => SelectedGroupItem, ref _selectedGroupItem, value);
                  RaisePropertyChanged(() => TotalSubgroupCount);

                  GetMaterials();

                  AddGroupCommand.RaiseCanExecuteChanged();
                  AddGroupToRootCommand.RaiseCanExecuteChanged();
                  AddToSelectedGroupCommand.RaiseCanExecuteChanged();
                  AddMaterialCommand.RaiseCanExecuteChanged();

                  MoveSelectedGroupCommand.RaiseCanExecuteChanged();
                  MoveSelectedGroupToRootCommand.RaiseCanExecuteChanged();
                  RenameSelectedGroupCommand.RaiseCanExecuteChanged();
                  RemoveAllMaterialsCommand.RaiseCanExecuteChanged();
                  RemoveSelectedGroupCommand.RaiseCanExecuteChanged();
                  RemoveSelectedMaterialsCommand.RaiseCanExecuteChanged();

                  CutMaterialsCommand.RaiseCanExecuteChanged();
                  CopyMaterialsCommand.RaiseCanExecuteChanged();
                  PasteMaterialsCommand.RaiseCanExecuteChanged();
              }
          }

          #endregion // Public Properties
          #region Move Selected Group

          /// <summary>
          /// When the guard fails, a warning is shown and nothing is sent. Otherwise the server is
          /// asked to move the selected group in the given direction.
          /// </summary>
          private void MoveSelectedGroup(MaterialGroupDirection direction)
          {
              if (!CanMoveSelectedGroup(direction))
              {
                  UniformMessageBox.ShowWarning(Properties.Resources.NotConnectedToServerWarning, MessageBoxButton.OK);
                  return;
              }

              ServerApi?.MoveMaterialGroupInDirection(GetMaterialGroupPath(SelectedGroupItem), direction);
          }

          private bool CanMoveSelectedGroup(MaterialGroupDirection direction)
          {
              // Needs a selection, and the parent must report that the move is possible. Root
              // itself is not expected here, because the parent is dereferenced directly.
              return SelectedGroupItem is not null && SelectedGroupItem.Parent.CanMoveGroup(SelectedGroupItem, direction);
          }

          public RelayCommand<MaterialGroupDirection> MoveSelectedGroupCommand
          {
              // Created once on first access. Passing false as keepTargetAlive makes the command
              // hold its delegates weakly.
              get { return _moveSelectedGroupCommand ??= new RelayCommand<MaterialGroupDirection>(MoveSelectedGroup, CanMoveSelectedGroup, false); }
          }

          #endregion // Move Selected Group
          #region Expand/Collapse Groups

          /// <summary>
          /// Sets IsExpanded depth-first on the group and all of its descendants.
          /// </summary>
          private static void RecursiveExpandGroups(MaterialGroupItem group, bool isExpanded)
          {
              group.IsExpanded = isExpanded;
              foreach (var subGroup in group.Groups)
              {
                  RecursiveExpandGroups(subGroup, isExpanded);
              }
          }

          private void ExpandGroups(bool isExpanded)
          {
              if (!CanExpandGroups(isExpanded))
              {
                  return;
              }

              RecursiveExpandGroups(RootGroupItem, isExpanded);
          }

          /// <summary>
          /// The parameter is ignored: expanding and collapsing are both allowed whenever a tree
          /// exists.
          /// </summary>
          private bool CanExpandGroups(bool isExpanded)
          {
              return RootGroupItem is not null;
          }

          public RelayCommand<bool> ExpandGroupsCommand
          {
              // The bool command parameter chooses between expanding (true) and collapsing (false)
              // every group.
              get { return _expandGroupsCommand ??= new RelayCommand<bool>(ExpandGroups, CanExpandGroups, false); }
          }

          #endregion // Expand/Collapse Groups
          #region Add Group

          /// <summary>
          /// Used both by AddGroupCommand and by a group's AddGroupRequested event. The new group
          /// is created on the server under the given group's path.
          /// </summary>
          private void AddGroup(MaterialGroupItem item)
          {
              if (!CanAddGroup(item))
              {
                  UniformMessageBox.ShowWarning(Properties.Resources.NotConnectedToServerWarning, MessageBoxButton.OK);
                  return;
              }

              ServerApi?.AddMaterialGroup(GetMaterialGroupPath(item));
          }

          private bool CanAddGroup(MaterialGroupItem item)
          {
              return item is not null;
          }

          public RelayCommand<MaterialGroupItem> AddGroupCommand
          {
              get { return _addGroupCommand ??= new RelayCommand<MaterialGroupItem>(AddGroup, CanAddGroup, false); }
          }

          #endregion // Add Group

          #region Add Group To Root

          /// <summary>
          /// Routes through AddGroup with RootGroupItem, so the root's path becomes the parent
          /// path.
          /// </summary>
          private void AddGroupToRoot()
          {
              if (!CanAddGroupToRoot())
              {
                  UniformMessageBox.ShowWarning(Properties.Resources.NotConnectedToServerWarning, MessageBoxButton.OK);
                  return;
              }
              AddGroup(RootGroupItem);
          }

          private bool CanAddGroupToRoot()
          {
              return RootGroupItem is not null;
          }

          public RelayCommand AddGroupToRootCommand
          {
              get { return _addGroupToRootCommand ??= new RelayCommand(AddGroupToRoot, CanAddGroupToRoot, false); }
          }

          #endregion // Add Group To Root
      }
  }
