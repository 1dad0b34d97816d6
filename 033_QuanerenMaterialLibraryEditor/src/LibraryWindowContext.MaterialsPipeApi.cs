/*
 * Handles incoming named-pipe messages for the library window and keeps the window's group tree,
 * material lists and consolidation state in step with them. Each method marked NamedPipeApiMethod
 * reads its payload from the pipe and returns a result that pairs the payload with a private
 * handler of the same name, which applies it. Selection changes on library or workspace items pass
 * through one event handler. That handler settles unsaved edits, then either asks ServerApi for
 * templates and thumbnails or consolidates items locally. Material lists are loaded one dispatched
 * item at a time, guarded by a cancellation token that is replaced on every new list.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Editor.Grouping;
using Quaneren.MaterialLibrary.Editor.LibraryManagement;
using Quaneren.MaterialLibrary.Editor.WorkspaceManagement;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Command;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.ExtensionMethods;
using ActiproSoftware.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.MaterialLibrary.Editor.Properties;

namespace Quaneren.MaterialLibrary.Editor
{
    public partial class LibraryWindowContext : ObservableObject, IPanelContentHost, IScrollIntoViewDataContext
    {
        #region Pipe APIs

        /// <summary>
        /// Shows the text with the box that matches the message type; the answer from the Yes/No
        /// confirmation is not used. An unknown message type throws.
        /// </summary>
        private static void ReadMessage(NamedPipeBase e, MessageData data)
        {
            switch (data.MessageType)
            {
                case MessageType.Normal:
                    UniformMessageBox.ShowInformation(data.Message);
                    break;
                case MessageType.Confirmation:
                    UniformMessageBox.ShowConfirmation(data.Message, MessageBoxButton.YesNo);
                    break;
                case MessageType.Warning:
                    UniformMessageBox.ShowWarning(data.Message);
                    break;
                case MessageType.Error:
                    UniformMessageBox.ShowError(data.Message);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Deserializes a MessageData payload and hands it to the static handler above.
        /// </summary>
        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadMessage(NamedPipeBase pipe)
        {
            var thumbnailData = pipe.ReadBytesAndDeserialize<MessageData>();

            return new NamedPipeApiMethodResult<MessageData>(ReadMessage, thumbnailData);
        }

        /// <summary>
        /// Replaces the whole group tree with one built from the received text, then selects the
        /// first top-level group.
        /// </summary>
        private void ReadMaterialGroups(NamedPipeBase pipe, string data)
        {
            // Clear events on old root group item
            RegisterGroupEvents(RootGroupItem, false, true);

            // Create the root item with material groups from data
            RootGroupItem = LibraryGroupBuilder.BuildRootGroupItem(data, g => RegisterGroupEvents(g, true));

            // Notifies bindings because RootGroupItem now refers to a new tree.
            RaisePropertyChanged(() => RootGroupItem);

            // Writes the backing field directly rather than the SelectedGroupItem property. This
            // needs the new root to have at least one child group.
            _selectedGroupItem = RootGroupItem.Groups[0];
            _selectedGroupItem.IsSelected = true;

            // Whether these commands can run depends on the group tree and selection, which have
            // just been replaced.
            AddGroupCommand.RaiseCanExecuteChanged();
            MoveSelectedGroupCommand.RaiseCanExecuteChanged();
            ExpandGroupsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The group tree arrives as a single string, which LibraryGroupBuilder parses.
        /// </summary>
        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadMaterialGroups(NamedPipeBase pipe)
        {
            var data = pipe.ReadString();

            return new NamedPipeApiMethodResult<string>(ReadMaterialGroups, data);
        }

        /// <summary>
        /// Walks depth-first and collapses the default-group marker on every group, children before
        /// parent, including the item passed in.
        /// </summary>
        private static void ResetDefaultGroupVisibility(MaterialGroupItem currentItem)
        {
            foreach (var g in currentItem.Groups)
            {
                ResetDefaultGroupVisibility(g);
            }

            currentItem.DefaultGroupVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Clears every marker first, so at most one group shows as the default after this runs. If
        /// the path matches no group, a warning is shown and DefaultGroupPath keeps its old value.
        /// </summary>
        private void ReadDefaultMaterialGroup(NamedPipeBase pipe, string groupPath)
        {
            ResetDefaultGroupVisibility(RootGroupItem);
            
            var groupItem = RootGroupItem.GetGroupFromPath(RemoveRootFromGroupPath(groupPath));

            if (groupItem == null)
            {
                UniformMessageBox.ShowWarning(Properties.Resources.DefaultGroupNoLongerSet);
                return;
            }

            groupItem.DefaultGroupVisibility = Visibility.Visible;
            // Stored without the root segment, the same form GetGroupFromPath takes.
            DefaultGroupPath = RemoveRootFromGroupPath(groupPath);
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadDefaultMaterialGroup(NamedPipeBase pipe)
        {
            var groupPath = pipe.ReadString();

            return new NamedPipeApiMethodResult<string>(ReadDefaultMaterialGroup, groupPath);
        }

        /// <summary>
        /// Puts the group at the received path into rename mode; a path that matches no group is
        /// ignored silently.
        /// </summary>
        private void ReadEnableRenamingGroup(NamedPipeBase pipe, string groupPath)
        {
            var group = RootGroupItem.GetGroupFromPath(RemoveRootFromGroupPath(groupPath));

            if (group == null)
            {
                return;
            }

            group.IsRenaming = true;
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadEnableRenamingGroup(NamedPipeBase pipe)
        {
            var groupPath = pipe.ReadString();

            return new NamedPipeApiMethodResult<string>(ReadEnableRenamingGroup, groupPath);
        }

        /// <summary>
        /// Runs before any selection change takes effect, so edits to the current consolidated
        /// selection are not carried onto the new one. Yes accepts the edits; any other answer,
        /// including closing the box, cancels them.
        /// </summary>
        private void ConfirmAnyMaterialChanges()
        {
            if (!ConsolidationContext.HasChanges)
            {
                return;
            }

            var result = UniformMessageBox.ShowWarning(Properties.Resources.UnsavedChangesInCurrentSelectionWarning, MessageBoxButton.YesNo);

            if (result == MessageBoxResult.Yes)
            {
                ConsolidationContext.AcceptChanges();
            }
            else
            {
                ConsolidationContext.CancelChanges();
            }
        }

        /// <summary>
        /// materialIds may hold several newline-separated IDs. The circle-back call follows the
        /// template request so that a single consolidated result comes back.
        /// </summary>
        private void GetMaterialTemplates(string materialIds, string textureImageTimestamp)
        {
            // Many materials can be selected so the first send can be multiple material IDs. Send a second one to just to ensure that one item always gets returned
            ServerApi?.GetMaterialTemplates(materialIds);

            ServerApi?.CircleBackConsolidateSelectedMaterials();

            // A thumbnail is fetched only when exactly one library item is selected, because the
            // timestamp passed in is empty otherwise.
            if (MaterialCollection.Count(i => i.IsSelected) == 1)
            {
                ServerApi?.GetMaterialThumbnail(materialIds, textureImageTimestamp);
            }
        }

        /// <summary>
        /// Library selections are consolidated on the server side, unlike workspace selections,
        /// which are consolidated locally below.
        /// </summary>
        private void OnSelectedMaterialTemplateItem()
        {
            // Consolidate selected items
            var selectedItems = MaterialCollection.Where(i => i.IsSelected).ToList();

            if (selectedItems.Count == 0)
            {
                return;
            }

            // Joins the IDs with newlines; for example, IDs A, B and C become "A\nB\nC". Aggregate
            // needs at least one element, which the empty check above guarantees.
            var materialIds = selectedItems.Select(i => i.Template.MaterialId).Aggregate((i1, i2) => $"{i1}\n{i2}");
            // The timestamp is meaningful only for a single item, matching the thumbnail condition
            // in GetMaterialTemplates.
            var textureImageTimestamp = selectedItems.Count == 1 ? selectedItems[0].TextureImageTimestamp : string.Empty;

            GetMaterialTemplates(materialIds, textureImageTimestamp);

            // Raise the drop data property on library items
            MaterialCollection.ForEach(i =>
            {
                i.RaiseDropDataProperty();
            });

            // De-select workspace items
            WorkspaceMaterialCollection.ForEach(i =>
            {
                i.ChangeSelectionState(false);
            });
        }

        /// <summary>
        /// The item passed in is the one whose selection changed; its ID and timestamp are used for
        /// the thumbnail request.
        /// </summary>
        private void OnSelectedWorkspaceMaterialTemplateItem(WorkspaceTemplateItem item)
        {
            // Consolidate selected items
            var selectedItems = WorkspaceMaterialCollection.Where(i => i.IsSelected).ToList<TemplateItemBase>();

            // Workspace items are consolidated here without a server round trip.
            ConsolidationContext.ConsolidateItems(selectedItems);

            // Raise the drop data property on workspace items
            WorkspaceMaterialCollection.ForEach(i =>
            {
                i.RaiseDropDataProperty();
            });

            // De-select menu items
            MaterialCollection.ForEach(i =>
            {
                i.ChangeSelectionState(false);
            });

            // Only get the thumbnail from the server when 1 item is selected.
            if (selectedItems.Count == 1)
            {
                ServerApi?.GetMaterialThumbnail(item.MaterialId, item.TextureImageTimestamp);
            }
        }
        
        /// <summary>
        /// Shared IsSelectedChanged handler for both item kinds; the sender's runtime type decides
        /// which collection drives the update.
        /// </summary>
        private void TemplateItemBase_IsSelectedChanged(object sender, EventArgs e)
        {
            ConfirmAnyMaterialChanges();

            switch (sender)
            {
                case null:
                    break;
                case LibraryTemplateItem _:
                    OnSelectedMaterialTemplateItem();
                    break;
                case WorkspaceTemplateItem item:
                    OnSelectedWorkspaceMaterialTemplateItem(item);
                    break;
            }

            // When neither collection has any selection left, the consolidation panel is emptied.
            if (!MaterialCollection.Any(i => i.IsSelected))
            {
                if (!WorkspaceMaterialCollection.Any(i => i.IsSelected))
                {
                    ConsolidationContext.ClearItems();
                }
            }

            // Every material command's availability depends on the selection, so all of them are
            // re-queried after each change.
            CutMaterialsCommand.RaiseCanExecuteChanged();
            CopyMaterialsCommand.RaiseCanExecuteChanged();
            PasteMaterialsCommand.RaiseCanExecuteChanged();
            SelectAllMaterialsCommand.RaiseCanExecuteChanged();
            DeselectAllMaterialsCommand.RaiseCanExecuteChanged();
            RemoveSelectedMaterialsCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => SelectedMaterialCount);
        }

        /// <summary>
        /// Every library item is subscribed to the shared selection handler. It is marked as
        /// cutting when its ID is in the pending cut set, so reloading a group keeps cut items
        /// visibly marked.
        /// </summary>
        private LibraryTemplateItem MakeMaterialTemplateItem(MaterialGroupItem group, string data)
        {
            var item = new LibraryTemplateItem(this, group, data);

            item.IsSelectedChanged += TemplateItemBase_IsSelectedChanged;

            if (_cutMaterialIds.Contains(item.Template.MaterialId))
            {
                item.IsCutting = true;
            }

            return item;
        }

        /// <summary>
        /// Runs on the dispatcher once per material line. A cancelled token means a newer list has
        /// replaced this one, so the queued deferred actions are discarded and the item is skipped.
        /// index lets a caller insert at a position; the default of -1 appends.
        /// </summary>
        private void ProcessMaterialData(string data, CancellationToken token, int index = -1)
        {
            if (token.IsCancellationRequested)
            {
                _materialCollectionActionQueue.Clear();
                return;
            }
            
            // Create a new material template item and add it to the collection
            var item = MakeMaterialTemplateItem(SelectedGroupItem, data);

            if (index >= 0)
            {
                MaterialCollection.Insert(index, item);
            }
            else
            {
                MaterialCollection.Add(item);
            }

            RaisePropertyChanged(() => MaterialCollectionHeader);

            // Queued actions run only once the collection reaches the expected size for this load.
            // For example, with _populatingCount 3, the first two items only refresh
            // TotalMaterialCount, and the third runs and clears the queue if the queue has
            // entries.
            if (MaterialCollection.Count != _populatingCount || _materialCollectionActionQueue.Count == 0)
            {
                RaisePropertyChanged(() => TotalMaterialCount);
                return;
            }

            foreach (var action in _materialCollectionActionQueue)
            {
                action.Invoke();
            }

            _materialCollectionActionQueue.Clear();
        }

        /// <summary>
        /// Loads the materials of the current group from newline-separated text, one material per
        /// line.
        /// </summary>
        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadMaterials(NamedPipeBase pipe)
        {
            var materialData = pipe.ReadString();

            // Blank input changes nothing and returns no data or handler.
            if (string.IsNullOrWhiteSpace(materialData))
            {
                return new NamedPipeApiMethodResult<string>(null, null);
            }

            // Cancelling the previous source makes any not-yet-run ProcessMaterialData calls from
            // an earlier list bail out. A fresh source is then created for this list.
            _readMaterialsCts.Cancel();

            _readMaterialsCts = new CancellationTokenSource();

            // The collection is cleared before the empty-list check, so the EmptyData marker
            // leaves the group showing no materials.
            Dispatch(ClearMaterialCollection);

            if (materialData.Equals(NamedPipeApiBase.EmptyData))
            {
                return new NamedPipeApiMethodResult<string>(null, materialData);
            }

            var materialDataList = materialData.Split('\n');
            var token = _readMaterialsCts.Token;

            // Sets the target count that ProcessMaterialData compares against before running
            // queued actions.
            _populatingCount = materialDataList.Length;

            foreach (var item in materialDataList)
            {
                // Each line is captured together with this load's token, so a later ReadMaterials
                // call can cancel the rest of this batch.
                Dispatch(delegate { ProcessMaterialData(item, token); });
            }

            // Select first item
            if (!materialData.Equals(NamedPipeApiBase.EmptyData))
            {
                if (AppSettings.Default.IsAutoSelectingFirstMaterial)
                {
                    // Dispatched after the per-item delegates. It asks the server to select the
                    // first material in the collection, using its group path.
                    Dispatch(delegate
                    {
                        if (MaterialCollection.Any())
                        {
                            ServerApi?.CircleBackSelectMaterial(GetMaterialGroupPath(SelectedGroupItem), MaterialCollection.First().MaterialId);
                        }
                    });
                }
            }

            return new NamedPipeApiMethodResult<string>(null, materialData);
        }

        /// <summary>
        /// Replaces the template of the loaded library item with the same MaterialId. If no such
        /// item is loaded, an event is logged instead.
        /// </summary>
        private void ReadMaterialTemplate(NamedPipeBase e, MaterialTemplate template)
        {
            var item = MaterialCollection.FirstOrDefault(i => i.MaterialId.Equals(template.MaterialId));

            if (item == null)
            {
                AddPipeEvent(Properties.Resources.MaterialItemDoesNotExist, null, NamedPipeEventDirection.Receive);
                return;
            }

            item.Template = template;
            item.SetPropertiesFromTemplate();
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadMaterialTemplate(NamedPipeBase pipe)
        {
            var template = pipe.ReadBytesAndDeserialize<RollTemplate>();

            return new NamedPipeApiMethodResult<RollTemplate>(ReadMaterialTemplate, template);
        }

        /// <summary>
        /// Applies a received thumbnail to the library item and the workspace item with the
        /// matching ID, either or both. Empty image data, or no matching item, is ignored.
        /// </summary>
        private void ReadMaterialThumbnail(NamedPipeBase e, MaterialThumbnailData data)
        {
            if (data.ImageBytes.Length == 0)
            {
                return;
            }

            var item = MaterialCollection.FirstOrDefault(i => i.MaterialId.Equals(data.MaterialId));
            var workspaceItem = WorkspaceMaterialCollection.FirstOrDefault(i => i.MaterialId.Equals(data.MaterialId));

            if (item == null && workspaceItem == null)
            {
                return;
            }

            using (var stream = new MemoryStream(data.ImageBytes))
            {
                // A decode failure is logged with its message, and neither item is changed.
                var imageResult = stream.LoadAsImage();

                if (imageResult.Exception != null)
                {
                    AddPipeEvent(Properties.Resources.FailedGeneratingBitmapImageFromBytes, imageResult.Exception.Message, NamedPipeEventDirection.Receive);
                    return;
                }

                if (item != null)
                {
                    item.TextureImage = imageResult.Image;
                    item.TextureImageTimestamp = data.Timestamp;
                }

                if (workspaceItem != null)
                {
                    workspaceItem.TextureImage = imageResult.Image;
                    workspaceItem.TextureImageTimestamp = data.Timestamp;
                }

                // The consolidation panel's texture is updated only when it can currently take a
                // material ID.
                if (ConsolidationContext.CanSetMaterialId)
                {
                    ConsolidationContext.TextureSource = imageResult.Image;
                    ConsolidationContext.SelectedTextureSource = imageResult.Image;
                }
            }
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadMaterialThumbnail(NamedPipeBase pipe)
        {
            var thumbnailData = pipe.ReadBytesAndDeserialize<MaterialThumbnailData>();

            return new NamedPipeApiMethodResult<MaterialThumbnailData>(ReadMaterialThumbnail, thumbnailData);
        }
        
        /// <summary>
        /// Writes the received bytes to the file named in the payload. FileMode.Create replaces any
        /// existing file, and FileShare.None holds the file exclusively while writing. If the file
        /// cannot be opened, nothing is written and no message is shown.
        /// </summary>
        private static void ReadMaterialTexture(NamedPipeBase e, MaterialTextureData data)
        {
            using (var outcome = FileUtilities.CallabexOpenStream(data.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                if (!outcome.Success)
                {
                    return;
                }

                outcome.Stream.Write(data.ImageBytes, 0, data.ImageBytes.Length);

                UniformMessageBox.ShowInformation(string.Format(Properties.Resources.SuccessfulSaveTextureConfirmation, data.FileName));
            }
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadMaterialTexture(NamedPipeBase pipe)
        {
            var textureData = pipe.ReadBytesAndDeserialize<MaterialTextureData>();

            return new NamedPipeApiMethodResult<MaterialTextureData>(ReadMaterialTexture, textureData);
        }

        /// <summary>
        /// How the template is restored depends on how many items are consolidated. With none, the
        /// material list is reloaded. With exactly one, its properties are restored from the
        /// template. With more, only a warning event is logged.
        /// </summary>
        private void ReadRestoreMaterialTemplate(NamedPipeBase e, RollTemplate template)
        {
            switch (ConsolidationContext.ItemCount)
            {
                case 0:
                    GetMaterials();
                    break;
                case 1:
                    ConsolidationContext.RestoreSelectedItem(template);
                    break;
                default:
                    AddPipeEvent(Properties.Resources.FailedRestoringMaterialTemplateProperties, null, NamedPipeEventDirection.Receive, NamedPipeEventIcon.Warning);
                    break;
            }
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadRestoreMaterialTemplate(NamedPipeBase pipe)
        {
            var template = pipe.ReadBytesAndDeserialize<RollTemplate>();

            return new NamedPipeApiMethodResult<RollTemplate>(ReadRestoreMaterialTemplate, template);
        }

        /// <summary>
        /// Drops everything up to and including the first backslash. For example, "Root\A\B"
        /// becomes "A\B". A path without a backslash, such as "Root", comes back unchanged.
        /// </summary>
        private static string RemoveRootFromGroupPath(string groupPath)
        {
            // Remove root from group path
            int lastIndexOf = groupPath.IndexOf('\\');

            if (lastIndexOf != -1)
            {
                groupPath = groupPath.Substring(lastIndexOf + 1, groupPath.Length - lastIndexOf - 1);
            }

            return groupPath;
        }

        /// <summary>
        /// Adds a group under the parent at data.GroupPath, logging the change first.
        /// </summary>
        private void ReadGroupAdded(NamedPipeBase e, GroupAddedData data)
        {
            LogLibraryChanges(data);

            // A path equal to the root's name means the root itself. Stripping it would leave
            // "Root", which GetGroupFromPath would look up as a child.
            var localGroup = data.GroupPath.Equals(RootGroupItem.Name) ? RootGroupItem : RootGroupItem.GetGroupFromPath(RemoveRootFromGroupPath(data.GroupPath));

            if (localGroup == null)
            {
                AddPipeEvent(Properties.Resources.FailedToGetLocalGroup, null, NamedPipeEventDirection.Receive);
                return;
            }

            // Only the instance whose own pipe name matches the sending client calls AddGroup.
            // Every other instance calls AddGroupNoEdit.
            if (data.ClientInformation.ApplicationPipeName.Equals(Pipe.PipeName))
            {
                localGroup.AddGroup(data.GroupName);
            }
            else
            {
                localGroup.AddGroupNoEdit(data.GroupName);
            }
        }

        [NamedPipeApiMethod]
        private NamedPipeApiMethodResult ReadGroupAdded(NamedPipeBase pipe)
        {
            var data = pipe.ReadBytesAndDeserialize<GroupAddedData>();

            return new NamedPipeApiMethodResult<GroupAddedData>(ReadGroupAdded, data);
        }

        #endregion
    }
}
