/*
 * Applies library changes that arrive over a named pipe to the editor's group tree and material
 * list. Each kind of change has two methods: one marked with NamedPipeApiMethod that deserializes
 * the payload from the pipe and returns a result pairing it with a handler, and the handler
 * itself. Every handler first logs the change, then resolves group paths against RootGroupItem and
 * updates the tree, the selection or MaterialCollection. Unresolved paths are either reported
 * through AddPipeEvent or ignored, and the handler stops without changing anything. The material
 * handlers share SelectedGroupItem, MaterialCollection and ConsolidationContext, which tracks the
 * selected materials and their unsaved edits.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.IO;
using Quaneren.MaterialLibrary.Editor.Grouping;
using Quaneren.MaterialLibrary.Editor.LibraryManagement;
using Quaneren.MaterialLibrary.Editor.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.MaterialLibrary.Editor.WorkspaceManagement;
using System.Linq;
using System.Windows;

namespace Quaneren.MaterialLibrary.Editor
{
    public partial class LibraryWindowContext
    {
        private void ReadGroupRenamed(NamedPipeBase e, GroupRenamedData data)
        {
            LogLibraryChanges(data);
            // The incoming path goes through RemoveRootFromGroupPath before it is resolved from
            // RootGroupItem; every handler here that looks up a group converts the path the same
            // way.
            var group = RootGroupItem.GetGroupFromPath(RemoveRootFromGroupPath(data.GroupPath));
            if (group == null)
            {
                AddPipeEvent(Resources.GroupRenamedThatDoesNotExists);
                return;
            }
            group.ChangeName(data.NewName);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadGroupRenamed(NamedPipeBase pipe)
        {
            // The payload bytes are read from the pipe inside this method; the handler receives
            // only the deserialized data, not a further read from the pipe.
            var data = pipe.ReadBytesAndDeserialize<GroupRenamedData>();
            return new NamedPipeApiMethodResult<GroupRenamedData>(ReadGroupRenamed, data);
        }

        private void ReadGroupRemoved(NamedPipeBase e, GroupRemovedData data)
        {
            LogLibraryChanges(data);
            // The null-conditional call makes a missing group a silent no-op, unlike rename, which
            // reports it with a pipe event.
            RootGroupItem.GetGroupFromPath(RemoveRootFromGroupPath(data.GroupPath))
                         ?.RemoveGroup( true);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadGroupRemoved(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<GroupRemovedData>();
            return new NamedPipeApiMethodResult<GroupRemovedData>(ReadGroupRemoved, data);
        }

        private void ReadGroupMoved(NamedPipeBase e, GroupMovedData data)
        {
            LogLibraryChanges(data);
            // The source group is resolved and checked before the destination, so when both are
            // missing only the source failure is reported.
            var sourceGroup = RootGroupItem.GetGroupFromPath(RemoveRootFromGroupPath(data.SourceGroupPath));
            if (sourceGroup == null)
            {
                AddPipeEvent(Resources.FailedMovingGroupLocalDoesNotExists);
                return;
            }
            var destinationGroup = RootGroupItem.GetGroupFromPath(RemoveRootFromGroupPath(data.DestinationGroupPath));
            if (destinationGroup == null)
            {
                AddPipeEvent(Resources.FailedMovingGroupDestinationDoesNotExists);
                return;
            }
            sourceGroup.MoveTo(destinationGroup);
            // After the move, the moved group is selected and its new parent is expanded so it
            // shows in the tree. The command's can-execute state is re-evaluated because both the
            // selection and the group's position changed.
            sourceGroup.IsSelected = true;
            if (!destinationGroup.IsExpanded)
            {
                destinationGroup.IsExpanded = true;
            }
            SelectedGroupItem = sourceGroup;
            MoveSelectedGroupCommand.RaiseCanExecuteChanged();
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadGroupMoved(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<GroupMovedData>();
            return new NamedPipeApiMethodResult<GroupMovedData>(ReadGroupMoved, data);
        }

        private void ReadGroupMovedInDirection(NamedPipeBase e, GroupMovedInDirectionData data)
        {
            LogLibraryChanges(data);
            var group = RootGroupItem.GetGroupFromPath(RemoveRootFromGroupPath(data.GroupPath));
            if (group == null)
            {
                AddPipeEvent(Resources.FailedMovingGroupInDirection);
                return;
            }
            // A move the parent group refuses is dropped silently, with no pipe event, unlike a
            // missing group.
            if (!group.Parent.CanMoveGroup(group, data.Direction))
            {
                return;
            }
            group.Parent.MoveGroup(group, data.Direction);
            MoveSelectedGroupCommand.RaiseCanExecuteChanged();
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadGroupMovedInDirection(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<GroupMovedInDirectionData>();
            return new NamedPipeApiMethodResult<GroupMovedInDirectionData>(ReadGroupMovedInDirection, data);
        }

        private void ReadGroupMovedToRoot(NamedPipeBase e, GroupMovedToRootData data)
        {
            LogLibraryChanges(data);
            var group = RootGroupItem.GetGroupFromPath(RemoveRootFromGroupPath(data.GroupPath));
            if (group == null)
            {
                AddPipeEvent(Resources.FailedMovingGroupToRoot);
                return;
            }
            // As with directional moves, a group that cannot move to the root is skipped without a
            // pipe event.
            if (!group.CanMoveToRoot())
            {
                return;
            }
            group.MoveToRoot();
            MoveSelectedGroupCommand.RaiseCanExecuteChanged();
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadGroupMovedToRoot(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<GroupMovedToRootData>();
            return new NamedPipeApiMethodResult<GroupMovedToRootData>(ReadGroupMovedToRoot, data);
        }

        private void ReadMaterialAdded(NamedPipeBase e, MaterialAddedData data)
        {
            LogLibraryChanges(data);
            if (SelectedGroupItem == null)
            {
                AddPipeEvent(Resources.SelectedGroupIsNull);
                return;
            }
            // The material is added only when the path built from the currently selected group
            // equals the path in the message. Otherwise the material belongs to a group that is
            // not shown, and only a pipe event is recorded.
            if (!GetMaterialGroupPath(SelectedGroupItem).Equals(data.GroupPath))
            {
                AddPipeEvent(Resources.IncorrectSelectedGroupForMaterialAdded);
                return;
            }
            if (HasSearchString)
            {
                ClearSearch();
            }
            var materialItem = MakeMaterialTemplateItem( SelectedGroupItem, data.TabDelimitedData);
            MaterialCollection.Add(materialItem);
            // For remote clients, or when ConsolidationContext holds unsaved edits, the item is
            // added but the current selection is left as it is.
            if (!data.ClientInformation.IsLocalConnection
                || ConsolidationContext.HasChanges)
            {
                return;
            }
            // Both the library and the workspace collections are deselected, so the new item ends
            // up as the only selection. The properties panel is then shown, and focus is
            // dispatched rather than set directly.
            MaterialCollection.ForEach(i => i.ChangeSelectionState( false));
            WorkspaceMaterialCollection.ForEach(i => i.ChangeSelectionState( false));
            materialItem.IsSelected = true;
            ActivatePanelContent(PropertiesPanelType);
            Dispatch(() => ConsolidationContext.Focus());
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadMaterialAdded(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<MaterialAddedData>();
            return new NamedPipeApiMethodResult<MaterialAddedData>(ReadMaterialAdded, data);
        }

        private void ReadMaterialsAdded(NamedPipeBase e, MaterialsAddedData data)
        {
            LogLibraryChanges(data);
            var group = RootGroupItem.GetGroupFromPath(RemoveRootFromGroupPath(data.GroupPath));
            if (group == null)
            {
                AddPipeEvent(Resources.FailedGettingLocalGroup);
                return;
            }
            // Materials added to a group that does not match the selected group are ignored, since
            // MaterialCollection only lists the selected group's materials.
            if (!group.References(SelectedGroupItem))
            {
                return;
            }
            // For a local client the existing selection in both collections is cleared, and each
            // new item is then selected as it is created. For a remote client the items are only
            // appended.
            if (data.ClientInformation.IsLocalConnection)
            {
                //deselect selected material collection
                MaterialCollection.ForEach(i => i.ChangeSelectionState( false));
                WorkspaceMaterialCollection.ForEach(i => i.ChangeSelectionState( false));
            }
            foreach (var mi in data.BasicMaterialDataCollection)
            {
                var materialItem = MakeMaterialTemplateItem( group, mi.TabDelimitedData);
                if (data.ClientInformation.IsLocalConnection)
                {
                    materialItem.ChangeSelectionState( true);
                }
                MaterialCollection.Add(materialItem);
            }
            if (!data.ClientInformation.IsLocalConnection)
            {
                return;
            }
            // The selected ids are joined with newline separators; for example, selected ids "A"
            // and "B" give "A\nB". The texture timestamp is passed only when exactly one item is
            // selected; otherwise an empty string is passed.
            var selectedItems = MaterialCollection.Where(i => i.IsSelected).ToList();
            var materialIds = selectedItems.Select(i => i.Template.MaterialId).Aggregate((i1, i2) => i1 + "\n" + i2);
            var mimpTimestamp = selectedItems.Count == 1 ? selectedItems[0].TextureImageTimestamp : string.Empty;
            GetMaterialTemplates(materialIds, mimpTimestamp);
            RaisePropertyChanged(() => MaterialCollectionHeader);
            RaisePropertyChanged(() => SelectedMaterialCount);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadMaterialsAdded(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<MaterialsAddedData>();
            return new NamedPipeApiMethodResult<MaterialsAddedData>(ReadMaterialsAdded, data);
        }

        private void ReadMaterialsRemoved(NamedPipeBase e, MaterialsRemovedData data)
        {
            LogLibraryChanges(data);
            // The flag records whether any removed item was selected, because only then does the
            // consolidated selection need rebuilding.
            var consolidateItems = false;
            foreach (var materialId in data.MaterialIds)
            {
                // Ids not present in MaterialCollection are skipped, so removals for materials
                // that are not displayed have no effect.
                var materialItem = MaterialCollection.FirstOrDefault(i => i.MaterialId.Equals(materialId));
                if (materialItem == null)
                {
                    continue;
                }
                CleanupMaterialItem(materialItem);
                MaterialCollection.Remove(materialItem);
                if (materialItem.IsSelected && !consolidateItems)
                {
                    consolidateItems = true;
                }
            }
            if (!consolidateItems)
            {
                return;
            }
            // The remaining selected items are consolidated again. For example, removing A from a
            // selection of A and B consolidates just B.
            ConsolidationContext.ConsolidateItems(MaterialCollection.Where(i => i.IsSelected).ToList());
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadMaterialsRemoved(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<MaterialsRemovedData>();
            return new NamedPipeApiMethodResult<MaterialsRemovedData>(ReadMaterialsRemoved, data);
        }

        private void ReadMaterialUpdated(NamedPipeBase e, MaterialUpdatedData data)
        {
            LogLibraryChanges(data);
            // An update is ignored when the client's pipe name equals this window's own pipe name.
            if (data.ClientInformation.ApplicationPipeName.Equals(Pipe.PipeName))
            {
                return;
            }
            // The item is found by its old id, because the update may have given the material a
            // new id.
            var materialItem = MaterialCollection.FirstOrDefault(i => i.MaterialId.Equals(data.OldMaterialId));
            if (materialItem == null)
            {
                return;
            }
            // An unselected item only has its basic template rebuilt; no full templates are
            // fetched for it.
            if (!materialItem.IsSelected)
            {
                materialItem.RebuildBasicTemplate(data);
                return;
            }
            // If the selected item has unsaved edits, the user must confirm. Answering No keeps
            // the edits and skips the update entirely; otherwise the edits are cancelled before
            // rebuilding.
            if (ConsolidationContext.HasChanges)
            {
                var messageBoxResult = UniformMessageBox.ShowConfirmation(Resources.AnotherUserMadeChangesConfirmation);
                if (messageBoxResult == MessageBoxResult.No)
                {
                    return;
                }
                ConsolidationContext.CancelChanges();
            }
            materialItem.RebuildBasicTemplate(data);
            // Full templates are requested under the new id, reusing the item's existing texture
            // timestamp.
            GetMaterialTemplates(data.NewMaterialId, materialItem.TextureImageTimestamp);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadMaterialUpdated(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<MaterialUpdatedData>();
            return new NamedPipeApiMethodResult<MaterialUpdatedData>(ReadMaterialUpdated, data);
        }

        private void ReadMaterialsMoved(NamedPipeBase e, MaterialsMovedData data)
        {
            LogLibraryChanges(data);
            var group = RootGroupItem.GetGroupFromPath(RemoveRootFromGroupPath(data.GroupPath));
            if (group == null)
            {
                AddPipeEvent(Resources.FailedGettingLocalGroup);
                return;
            }
            // When the destination group does not match the selected group, the materials have
            // moved out of view and are removed from MaterialCollection. They are matched on
            // Template.MaterialId, and the selection handler is detached before removal.
            if (!group.References(SelectedGroupItem))
            {
                var consolidateItems = false;
                foreach (var materialData in data.BasicMaterialDataCollection)
                {
                    var materialItem =
                        MaterialCollection.FirstOrDefault(i => i.Template.MaterialId.Equals(materialData.MaterialId));
                    if (materialItem == null)
                    {
                        continue;
                    }
                    materialItem.IsSelectedChanged -= TemplateItemBase_IsSelectedChanged;
                    MaterialCollection.Remove(materialItem);
                    if (materialItem.IsSelected && !consolidateItems)
                    {
                        consolidateItems = true;
                    }
                }
                // Consolidation is rebuilt only if at least one removed item was selected,
                // mirroring the removal handler.
                if (consolidateItems)
                {
                    var selectedItems = MaterialCollection.Where(i => i.IsSelected).ToList();
                    ConsolidationContext.ConsolidateItems(selectedItems);
                }
                return;
            }
            // When the destination matches the selected group, the moved materials are created
            // there and selected. The existing selection is not cleared first, so the consolidated
            // set contains the earlier selection plus the moved items.
            foreach (var mi in data.BasicMaterialDataCollection)
            {
                var materialItem = MakeMaterialTemplateItem(SelectedGroupItem, mi.TabDelimitedData);
                materialItem.ChangeSelectionState(true);
                MaterialCollection.Add(materialItem);
            }
            var items = MaterialCollection.Where(i => i.IsSelected).ToList();
            ConsolidationContext.ConsolidateItems(items);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadMaterialsMoved(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<MaterialsMovedData>();
            return new NamedPipeApiMethodResult<MaterialsMovedData>(ReadMaterialsMoved, data);
        }
    }
}
