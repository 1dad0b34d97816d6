/*
 * Handles messages that other processes send to the material library window over a named pipe.
 * Each method marked NamedPipeApiMethod reads its payload from the pipe, if the message has one,
 * and returns it paired with the handler of the same name. The handlers then update state shared
 * with the rest of the partial class: MaterialCollection, WorkspaceMaterialCollection,
 * ConsolidationContext, SelectedWorkspaceApplicationItem and the import and export progress dialog
 * fields. Together they refresh texture strips, reload an edited template, save textures and
 * exported archives to disk, drive selection and scrolling, and keep the list of workspace
 * applications and their workspaces in step with the messages received.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Editor.Exporting;
using Quaneren.MaterialLibrary.Editor.Importing;
using Quaneren.MaterialLibrary.Editor.LibraryManagement;
using Quaneren.MaterialLibrary.Editor.Properties;
using Quaneren.MaterialLibrary.Editor.WorkspaceManagement;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.ExtensionMethods;
using Microsoft.Win32;

namespace Quaneren.MaterialLibrary.Editor
{
	public partial class LibraryWindowContext : ObservableObject, IPanelContentHost, IScrollIntoViewDataContext
	{
		#region MaterialTextureUpdated

		/// <summary>
		/// Refreshes the texture strip on the library item and the workspace item whose MaterialId
		/// matches by ordinal comparison; either may be absent. It then reloads the template being
		/// edited, but only when the message came from another pipe and the single consolidated
		/// item is this material.
		/// </summary>
		private void ReadMaterialTextureUpdated(NamedPipeBase e, MaterialTextureUpdatedData data)
		{
			LogLibraryChanges(data);

			var materialItem = MaterialCollection.FirstOrDefault(i => string.CompareOrdinal(i.MaterialId, data.MaterialId) == 0);
			materialItem?.UpdateTextureStripImage(data.TextureStripImageBytes);

			var workspaceMaterialItem = WorkspaceMaterialCollection.FirstOrDefault(i => string.CompareOrdinal(i.MaterialId, data.MaterialId) == 0);
			workspaceMaterialItem?.UpdateTextureStripImage(data.TextureStripImageBytes);

			// A message whose sender pipe name equals this window's own pipe ends here, after the
			// strip images are updated; the template reload below runs only for changes from other
			// pipes.
			if (data.ClientInformation.ApplicationPipeName.Equals(Pipe.PipeName))
				return;

			// The reload applies only when exactly one template is being edited; with zero or
			// several consolidated items nothing further happens.
			if (ConsolidationContext.ItemCount != 1)
				return;

			var template = ConsolidationContext.Items.First();
			if (!template.Template.MaterialId.Equals(data.MaterialId))
				return;

			// With unsaved local edits, answering No keeps them and skips the reload; answering
			// Yes discards them through CancelChanges before the reload.
			if (ConsolidationContext.HasChanges)
			{
				if (UniformMessageBox.ShowConfirmation(Resources.AnotherUserMadeChangesConfirmation, MessageBoxButton.YesNo) == MessageBoxResult.No)
					return;

				ConsolidationContext.CancelChanges();
			}

			// For a removed texture, the template's texture fields are cleared first, so the
			// timestamp passed to GetMaterialTemplates below is the cleared one rather than the
			// old one.
			if (data.IsRemoved)
			{
				template.TextureImage = null;
				template.TextureImageTimestamp = "";
				template.TextureStripImage = null;
			}

			GetMaterialTemplates(data.MaterialId, template.TextureImageTimestamp);
		}

		#endregion

		#region OpenSaveTextureDialog

		/// <summary>
		/// Maps an extension to one save-dialog filter entry. Matching is exact and case-sensitive,
		/// so ".PNG" or any unlisted extension throws NotSupportedException; for example ".jpeg"
		/// yields "JPEG File|*.jpg;*.jpeg".
		/// </summary>
		private static string GetTextureFileFilter(string extension)
		{
			return extension switch
			{
				".bmp" => "Bitmap File|*.bmp",
				".jpg" or ".jpeg" => "JPEG File|*.jpg;*.jpeg",
				".png" => "PNG File|*.png",
				".tif" or ".tiff" => "TIFF File|*.tif;*.tiff",
				".wmp" => "WMP File|*.wmp",
				".gif" => "GIF File|*.gif",
				".ico" => "Icon File|*.ico",
				_ => throw new NotSupportedException("Extension not supported.")
			};
		}

		/// <summary>
		/// The filter is built while the dialog object is initialised, so an unsupported extension
		/// throws before any dialog is shown. The file name is MaterialId plus extension, e.g. "M1"
		/// and ".png" give "M1.png". Nothing is requested when the dialog is not confirmed or
		/// ServerApi is null.
		/// </summary>
		private void ReadOpenSaveTextureDialog(NamedPipeBase e, OpenSaveTextureDialogData data)
		{
			var saveFileDialog = new System.Windows.Forms.SaveFileDialog
			{
				Title = Resources.SaveTextureAs,
				CheckPathExists = true,
				DefaultExt = data.FileExtension,
				FileName = data.MaterialId + data.FileExtension,
				Filter = GetTextureFileFilter(data.FileExtension),
				FilterIndex = 1
			};

			if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				return;

			ServerApi?.GetMaterialTexture(data.MaterialId, saveFileDialog.FileName);
		}

		#endregion

		#region ConsolidateSelectedMaterials

		/// <summary>
		/// hadItems is captured before ConsolidateItems so the change from no items to some items
		/// can be detected. The docking state is saved and the properties layout applied only on
		/// that change, not on later consolidations. Whenever the result is empty, the saved
		/// docking state is restored.
		/// </summary>
		private void ConsolidateSelectedMaterials(NamedPipeBase e)
		{
			var hadItems = ConsolidationContext.HasItems;
			var selectedItems = MaterialCollection.Where(i => i.IsSelected).Cast<TemplateItemBase>().ToList();
			ConsolidationContext.ConsolidateItems(selectedItems);

			if (ConsolidationContext.HasItems)
			{
				if (!hadItems)
				{
					// Save the panel docking state.
					SavePanelContentDockingState();
					// Set the appropriate panel layout for consolidation.
					ActivatePanelContent(PropertiesPanelType);
					DockPanelContent();
				}
			}
			else
			{
				// Restore the panel docking state.
				RestorePanelContentDockingState();
			}
		}

		#endregion

		/// <summary>
		/// Raised with the material item a view should scroll to; nothing happens if no handler is
		/// attached.
		/// </summary>
		public event EventHandler<ScrollIntoViewEventArgs> RequestBringIntoView;

		#region SelectMaterial

		/// <summary>
		/// Looks the material up in the library list by MaterialId. When it is missing, a warning
		/// naming the material and its group path is shown unless the auto-select-first-material
		/// setting is on.
		/// </summary>
		private void ReadSelectMaterial(NamedPipeBase e, SelectMaterialData data)
		{
			var materialItem = MaterialCollection.FirstOrDefault(i => i.Template.MaterialId.Equals(data.MaterialId));
			if (materialItem == null)
			{
				if (!AppSettings.Default.IsAutoSelectingFirstMaterial)
				{
					UniformMessageBox.ShowWarning(string.Format(Resources.MaterialNoLongerExistsInGroup, data.MaterialId, RemoveRootFromGroupPath(data.GroupPath)));
				}

				return;
			}

			// If the item is already the only selected one, the view only scrolls to it, and the
			// selection is left untouched.
			if (materialItem.IsSelected && MaterialCollection.Count(i => i.IsSelected) == 1)
			{
				RequestBringIntoView?.Invoke(this, new ScrollIntoViewEventArgs(materialItem));
				return;
			}

			// Both lists are cleared through ChangeSelectionState before IsSelected is set, so the
			// requested item ends up as the only one this method selects.
			MaterialCollection.ForEach(i => i.ChangeSelectionState(false));
			WorkspaceMaterialCollection.ForEach(i => i.ChangeSelectionState(false));

			materialItem.IsSelected = true;

			RequestBringIntoView?.Invoke(this, new ScrollIntoViewEventArgs(materialItem));
		}

		#endregion

		#region DiscreteArchive

		/// <summary>
		/// When an export progress dialog is open, it is unsubscribed and released in every case.
		/// If the user cancelled it, the archive is dropped; otherwise the dialog is closed and
		/// saving continues.
		/// </summary>
		private void ReadDiscreteArchive(NamedPipeBase e, DiscreteArchiveData data)
		{
			if (_exportProgressDialog != null)
			{
				var cancel = _exportProgressDialog.IsCanceled;
				if (!cancel)
					_exportProgressDialog.CloseWindow();

				_exportProgressDialog.IsCanceledChanged -= _exportProgressDialog_IsCanceledChanged;
				_exportProgressDialog = null;

				if (cancel)
					return;
			}

			// Some requested groups were missing from the export, and answering No abandons the
			// save.
			if (data.MissingGroupPaths.Any())
			{
				if (UniformMessageBox.ShowWarning(Resources.MissingGroupsForExportingWarning, MessageBoxButton.YesNo) == MessageBoxResult.No)
					return;
			}

			// This dialog is the WPF one from Microsoft.Win32, unlike the Windows Forms dialog
			// used for textures, which is why its result is compared with true. It suggests a
			// ".library" file on the desktop.
			var saveFileDialog = new SaveFileDialog
			{
				Title = Resources.ExportGroupsToWithEllispe,
				DefaultExt = ".library",
				Filter = FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.FourthPlace, false,
					new Dictionary<string, string[]>
					{
						{ Resources.MaterialLibraryFileFilterHeader, new[] { ".library" } }
					}),
				FilterIndex = 1,
				FileName = Resources.Materials + ".library",
				InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
			};

			if (saveFileDialog.ShowDialog() != true)
				return;

			// Any exception from writing the file, such as an invalid or inaccessible path, is
			// shown as an error message instead of being propagated.
			try
			{
				File.WriteAllBytes(saveFileDialog.FileName, data.ArchiveBytes);
				UniformMessageBox.ShowInformation(Resources.SuccessfullyExportedGroups);
			}
			catch (Exception ex)
			{
				UniformMessageBox.ShowError(ex.Message);
			}
		}
		#endregion

		#region ImportFinished

		/// <summary>
		/// Mirrors the export case: the dialog is closed only if it was not cancelled, then
		/// unsubscribed and released. Without an open import dialog this does nothing.
		/// </summary>
		private void ImportFinished(NamedPipeBase e)
		{
			if (_importProgressDialog == null)
				return;

			if (!_importProgressDialog.IsCanceled)
				_importProgressDialog.CloseWindow();

			_importProgressDialog.IsCanceledChanged -= _importProgressDialog_IsCanceledChanged;
			_importProgressDialog = null;
		}

		#endregion

		#region ChangeEvents

		/// <summary>
		/// Change events are only logged here; no collection is updated.
		/// </summary>
		private void ReadChangeEvents(NamedPipeBase e, ChangeEventCollectionData data)
		{
			LogLibraryChanges(data);
		}

		#endregion

		#region Workspace

		/// <summary>
		/// Handles four cases. An unknown sender pipe adds an application. A known application with
		/// a new workspace id gets a WorkspaceItem. An existing workspace that is both in the
		/// selected application and currently selected has its materials rebuilt, and the method
		/// returns. Any other message falls through to the selection step at the end.
		/// </summary>
		private void ReadWorkspace(NamedPipeBase e, WorkspaceData data)
		{
			var workspaceApplication = WorkspaceApplicationItems.FirstOrDefault(i => i.ApplicationPipeName.Equals(data.PipeName));
			if (workspaceApplication == null)
			{
				AddWorkspaceApplication(data);
			}
			else if (workspaceApplication.WorkspaceItems.FirstOrDefault(i => i.WorkspaceId.Equals(data.WorkspaceId)) == null)
			{
			    workspaceApplication.WorkspaceItems.Add(new WorkspaceItem(data.WorkspaceId, data.WorkspaceName, data.DropOnSelectedDescription));	
			}
			else if (SelectedWorkspaceApplicationItem.References(workspaceApplication) && workspaceApplication.SelectedWorkspaceItem != null && workspaceApplication.SelectedWorkspaceItem.WorkspaceId.Equals(data.WorkspaceId))
			{
				// The selection is captured before the rebuild and re-applied by MaterialId to the
				// items present afterwards; ids no longer present are skipped.
				var selectedWorkspaceMaterialCollection = WorkspaceMaterialCollection.Where(i => i.IsSelected).ToList();

				// Another user's session updated workspace templates.
				BuildWorkspaceMaterialTemplateItems(data.Templates, data.TextureStrips);
				
				// Restore the working selection.
				foreach (var materialItem in selectedWorkspaceMaterialCollection.Select(i => WorkspaceMaterialCollection.FirstOrDefault(i2 => i2.Template.MaterialId.Equals(i.Template.MaterialId))).Where(i => i != null))
				{
					materialItem.IsSelected = true;
				}

				return;
			}

			// An application is chosen only when none is selected yet; an existing selection is
			// kept even if this message came from another application.
			SelectedWorkspaceApplicationItem ??= WorkspaceApplicationItems.First();

			if (data.IsWorkspaceSelected)
			{
				// The workspace is looked up in the selected application, which may differ from
				// the sender, so the result is null when that application has no workspace with
				// this id.
				SelectedWorkspaceApplicationItem.SelectedWorkspaceItem = SelectedWorkspaceApplicationItem.WorkspaceItems.FirstOrDefault(i => i.WorkspaceId == data.WorkspaceId);
			}
		}

		#endregion

		#region WorkspaceRemoved

		/// <summary>
		/// Nothing happens when either the pipe name or the workspace id is unknown. Removing an
		/// application's last workspace also removes the application and empties the workspace
		/// material list.
		/// </summary>
		private void ReadWorkspaceRemoved(NamedPipeBase e, WorkspaceRemovedData data)
		{
			var workspaceApplication = WorkspaceApplicationItems.FirstOrDefault(i => i.ApplicationPipeName.Equals(data.PipeName));
			var workspace = workspaceApplication?.WorkspaceItems.FirstOrDefault(i => i.WorkspaceId.Equals(data.WorkspaceId));

			if (workspace == null)
				return;

			RemoveWorkspace(workspaceApplication, workspace);

			if (workspaceApplication.WorkspaceItems.Count == 0)
			{
				RemoveWorkspaceApplication(workspaceApplication);

				// No workspaces so clear the workspace material collection.
				WorkspaceMaterialCollection.Clear();
			}
		}

		#endregion

		#region WorkspaceSelected

		/// <summary>
		/// Ignored when no application is selected. If the pipe names another known application,
		/// that application becomes selected even when the workspace id later turns out to be
		/// unknown in it.
		/// </summary>
		private void ReadWorkspaceSelected(NamedPipeBase e, WorkspaceSelectedData data)
		{
			if (SelectedWorkspaceApplicationItem == null)
			{
				return;
			}

			if (!SelectedWorkspaceApplicationItem.ApplicationPipeName.Equals(data.PipeName))
			{
				var workspaceApplication = WorkspaceApplicationItems.FirstOrDefault(i => i.ApplicationPipeName.Equals(data.PipeName));
				if (workspaceApplication == null)
					return;

				SelectedWorkspaceApplicationItem = workspaceApplication;
			}

			// The selected application may have no selected workspace yet; a repeat of
			// the current id is ignored.
			if (SelectedWorkspaceApplicationItem.SelectedWorkspaceItem?.WorkspaceId.Equals(data.WorkspaceId) == true)
				return;

			var workspace = SelectedWorkspaceApplicationItem.WorkspaceItems.FirstOrDefault(i => i.WorkspaceId.Equals(data.WorkspaceId));
			if (workspace == null)
				return;

			SelectedWorkspaceApplicationItem.SelectedWorkspaceItem = workspace;
		}

		#endregion

		#region WorkspaceTemplates

		/// <summary>
		/// Workspace templates are applied only when they match both the selected application's
		/// pipe and its selected workspace id; messages for any other workspace are dropped.
		/// </summary>
		private void ReadWorkspaceTemplates(NamedPipeBase e, WorkspaceTemplatesData data)
		{
			if (SelectedWorkspaceApplicationItem == null)
				return;

			if (!SelectedWorkspaceApplicationItem.ApplicationPipeName.Equals(data.PipeName) ||
				SelectedWorkspaceApplicationItem.SelectedWorkspaceItem?.WorkspaceId.Equals(data.WorkspaceId) != true)
				return;

			BuildWorkspaceMaterialTemplateItems(data.Templates, data.TextureStrips);
		}

		#endregion

		#region NamedPipeApiMethods

		/// <summary>
		/// Deserializes the payload here, then returns it paired with the handler overload that
		/// takes the data; the same pattern is used by the other methods below that read a payload.
		/// </summary>
		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadMaterialTextureUpdated(NamedPipeBase pipe)
		{
			// ReSharper disable once VariableHidesOuterVariable
			var data = pipe.ReadBytesAndDeserialize<MaterialTextureUpdatedData>();
			return new NamedPipeApiMethodResult<MaterialTextureUpdatedData>(ReadMaterialTextureUpdated, data);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadOpenSaveTextureDialog(NamedPipeBase pipe)
		{
			// ReSharper disable once VariableHidesOuterVariable
			var data = pipe.ReadBytesAndDeserialize<OpenSaveTextureDialogData>();
			return new NamedPipeApiMethodResult<OpenSaveTextureDialogData>(ReadOpenSaveTextureDialog, data);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadConsolidateSelectedMaterials(NamedPipeBase pipe)
		{
			// This message carries no payload, so nothing is read from the pipe and only the
			// handler is wrapped.
			return new NamedPipeApiMethodResult(ConsolidateSelectedMaterials);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadSelectMaterial(NamedPipeBase pipe)
		{
			// ReSharper disable once VariableHidesOuterVariable
			var data = pipe.ReadBytesAndDeserialize<SelectMaterialData>();
			return new NamedPipeApiMethodResult<SelectMaterialData>(ReadSelectMaterial, data);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadDiscreteArchive(NamedPipeBase pipe)
		{
			// ReSharper disable once VariableHidesOuterVariable
			var data = pipe.ReadBytesAndDeserialize<DiscreteArchiveData>();
			return new NamedPipeApiMethodResult<DiscreteArchiveData>(ReadDiscreteArchive, data);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadImportFinished(NamedPipeBase pipe)
		{
			// Like consolidation, the import-finished message has no payload to read.
			return new NamedPipeApiMethodResult(ImportFinished);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadChangeEvents(NamedPipeBase pipe)
		{
			// ReSharper disable once VariableHidesOuterVariable
			var data = pipe.ReadBytesAndDeserialize<ChangeEventCollectionData>();
			return new NamedPipeApiMethodResult<ChangeEventCollectionData>(ReadChangeEvents, data);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadWorkspace(NamedPipeBase pipe)
		{
			// ReSharper disable once VariableHidesOuterVariable
			var data = pipe.ReadBytesAndDeserialize<WorkspaceData>();
			return new NamedPipeApiMethodResult<WorkspaceData>(ReadWorkspace, data);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadWorkspaceRemoved(NamedPipeBase pipe)
		{
			// ReSharper disable once VariableHidesOuterVariable
			var data = pipe.ReadBytesAndDeserialize<WorkspaceRemovedData>();
			return new NamedPipeApiMethodResult<WorkspaceRemovedData>(ReadWorkspaceRemoved, data);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadWorkspaceSelected(NamedPipeBase pipe)
		{
			// ReSharper disable once VariableHidesOuterVariable
			var data = pipe.ReadBytesAndDeserialize<WorkspaceSelectedData>();
			return new NamedPipeApiMethodResult<WorkspaceSelectedData>(ReadWorkspaceSelected, data);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadWorkspaceTemplates(NamedPipeBase pipe)
		{
			// ReSharper disable once VariableHidesOuterVariable
			var data = pipe.ReadBytesAndDeserialize<WorkspaceTemplatesData>();
			return new NamedPipeApiMethodResult<WorkspaceTemplatesData>(ReadWorkspaceTemplates, data);
		}

		#endregion
	}
}
