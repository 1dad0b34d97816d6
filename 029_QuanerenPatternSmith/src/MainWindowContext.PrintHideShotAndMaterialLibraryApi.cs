/*
 * Provides the main window's commands for generating template patterns, printing and capturing or
 * editing hide nest images, plus the named-pipe handlers that exchange data with the material
 * library server. Command checks require the active document to be a ProjectDocument in
 * ProjectEditing mode, and the actions test the document type again and return silently if it is
 * not a project. Both HideShot actions put the document into UsingExternalEditor while the
 * perimeter dialog is open and restore ProjectEditing afterwards. They then pass the resulting
 * perimeter, quality zones and paint strokes to the nest editor's ChangeNestImage feature. Each
 * NamedPipeApiMethod overload reads its payload from the pipe and returns a result that pairs the
 * data with the handler overload of the same name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.FileSystem;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.PatternSmith.CallabexDiscovery;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Printing;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.Security;
using Quaneren.PatternSmith.Plugins;
using Quaneren.Vision;
using Quaneren.Vision.Transforms;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.HideShot;
using Plugin.HideShot.Features;
using Plugin.HideShot.Perimeter;
using Quaneren.Presentation.Nesting.Features;
using Plugin.Templates.UI.Generation;
using Resources = Quaneren.PatternSmith.Properties.Resources;
using Unity;

namespace Quaneren.PatternSmith
{
	public partial class MainWindowContext : ObservableObject, IServiceProvider, IViewObtainer, IRecentItemHost, IDocumentHost
	{
		/// <summary>
		/// Enabled only for a project document in ProjectEditing mode that can add patterns,
		/// already has at least one pattern and has template data.
		/// </summary>
		private bool CanShowGenerateTemplatePatternsDialog()
		{
			var document = DocumentManager.ActiveDocument as ProjectDocument;
			return document != null
					&& document.CanAddPatterns
					&& document.EditingMode == EditingMode.ProjectEditing
					&& document.Project.Patterns.Any()
					&& TemplatesUtilities.HasAnyTemplatesData(document);
		}

		private void ShowGenerateTemplatePatternsDialog()
		{
			// A locked Templates plugin makes this return with no message, unlike
			// TakeHideShotImage, which shows a not-available dialog.
			if (!Rights.Management.IsPluginUnlocked(Rights.Templates))
				return;
			
			if (!(DocumentManager.ActiveDocument is ProjectDocument document))
				return;
			
			// A selection takes priority; with nothing selected the template is built from every
			// pattern in the project. For example, 3 selected out of 10 gives a template from
			// those 3.
			var selectedPatterns = document.SelectedPatterns.Any()
					? document.SelectedPatterns
					: document.Project.Patterns;
			var template = TemplatesUtilities.GetTemplateFromDocument(document, selectedPatterns, out _);
			// A template with no basic data gives the dialog nothing to vary, so the user is
			// informed and no dialog opens.
			if (!template.BasicData.Any())
			{
				UniformMessageBox.ShowInformation(ApplicationContainer.MainWindow, Resources.TemplateGenerationErrorNoVariables);
				return;
			}

			var results = PatternGenerationDialog.ShowDialog(ApplicationContainer.MainWindow,
					template, document.ProjectDefinition.ToolMap, Rights.Management, AppSettings.Default.TemplatesSettings);
			// Empty results, whether from cancelling or from generating nothing, create no new
			// project.
			if (!results.Any())
				return;
			
			CreateGeneratedTemplatePatternsProject(document.Project, results);
		}

		private void Print()
		{
			if (!(DocumentManager.ActiveDocument is ProjectDocument document))
				return;

			PrintDialog.ShowDialog(document, MaterialLibraryServerApi);
		}

		private bool CanPrint()
		{
			if (!(DocumentManager.ActiveDocument is ProjectDocument document))
				return false;

			// Printing stays disabled while the undo/redo manager has the project editor or the
			// nest editor registered as an execution source.
			return document.EditingMode == EditingMode.ProjectEditing
					&& !document.UndoRedoManager.HasExecutionSource(document.ProjectEditor)
					&& !document.UndoRedoManager.HasExecutionSource(document.NestEditor);
		}

		public RelayCommand PrintCommand => _printCommand ?? (_printCommand = new RelayCommand(Print, CanPrint));

		public RelayCommand TakeHideShotImageCommand => _takeHideShotImageCommand ?? (_takeHideShotImageCommand = new RelayCommand(TakeHideShotImage, CanTakeHideShotImage));

		private bool CanTakeHideShotImage()
		{
			var document = DocumentManager.ActiveDocument as ProjectDocument;
			return document != null
					&& document.CanNestPatterns
					&& document.EditingMode == EditingMode.ProjectEditing;
		}

		private void TakeHideShotImage()
		{
			if (!(DocumentManager.ActiveDocument is ProjectDocument document))
				return;

			// Unlike EditHideNest, this action checks the HideShot rights first and shows the
			// plugin-not-available dialog when they are locked.
			if(!Rights.HideShot.IsUnlocked(Rights.Management))
			{
				Rights.Management.PluginNotAvailableDialog(Rights.HideShot);
				return;
			}
			
			// The device stays null when a saved temp image is used instead of a capture, and that
			// null is passed into the HideShot sources.
			IVisionSystemDevice device = null;
			var tempImageFileName = Path.Combine(HideShotConstants.PlugInDataPath, "Temp", "hide.jpg");
			// If hide.jpg exists in the plugin data Temp folder, it overwrites TempImageFileName
			// and no camera capture happens. Otherwise an undistorted image is captured to that
			// path, and a failed capture ends the action.
			if (File.Exists(tempImageFileName))
			{
				FileUtilities.CopyFile(tempImageFileName, HideShotConstants.TempImageFileName, true);
			}
			else if (!CallabexDiscoveryUtilities.CaptureUndistortedImage(Application.Current.MainWindow, HideShotConstants.TempImageFileName, out device))
			{
				return;
			}
			ApplicationContainer.Default.Resolve<UniformSplashBannerController>().Show(
					BindImageExtension.Get("HideShot", 48, 48, null) as ImageSource,
					Resources.EnteringWithSpacedEllipsis,
					Resources.HideShot,
					() =>
					{
						// UsingExternalEditor also turns off CanPrint, CanTakeHideShotImage and
						// CanEditHideNest while the dialog is open. The mode is restored before
						// the result is checked, so a cancelled dialog restores it too.
						document.EditingMode = EditingMode.UsingExternalEditor;
						var result = HidePerimeterDialog.ShowDialog(
								ApplicationContainer.MainWindow, GetHideShotSources(device, document), GetPluginSettings(), null, PluginWindow_ContentRendered, out var container);
						document.EditingMode = EditingMode.ProjectEditing;
						if (!result)
							return;

						// A new nest image is added here, whereas EditHideNest replaces the image
						// of the current nest.
						document.NestEditor.GetFeature<ChangeNestImage>().AddImage(
								new Poly2d(container.HidePerimeter, false), new ReadOnlyCollection<QualityZone>(container.QualityZones), new ReadOnlyCollection<PaintStroke>(container.Paints));
					});
		}

		public RelayCommand EditHideNestCommand => _editHideNestCommand ?? (_editHideNestCommand = new RelayCommand(EditHideNest, CanEditHideNest));

		private void EditHideNest()
		{
			if (!(DocumentManager.ActiveDocument is ProjectDocument document))
				return;

			// A current nest that has copies cannot have its hide edited; the user is told and
			// nothing changes.
			if (document.Project.CurrentNest.Copies.Any())
			{
				UniformMessageBox.ShowInformation(ApplicationContainer.MainWindow, Resources.CannotEditHideNestWithCopies);
				return;
			}

			// There is no temp-file fallback here: a discovered vision system is required, and
			// without one the action returns silently.
			var device = ApplicationContainer.MainWindow.GetDiscoveredVisionSystem();
			if (device is null)
				return;

			// The image stored with the project file is moved to the temp location for the dialog;
			// if that fails, an error is shown and the dialog never opens.
			if (!HideShotUtilities.MoveImageToTempLocation(document.FileName, document.Project.CurrentNest))
			{
				UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Resources.UnableToRetrieveHideNestImage);
				return;
			}
			// Copies of the nest's current perimeter points, quality zones and paints seed the
			// dialog through oldContainer.
			var hidePerimeter = document.Project.CurrentNest.HidePerimeter.Points.ToList();
			var qualityZones = document.Project.CurrentNest.QualityZones.ToList();
			var paint = document.Project.CurrentNest.Paints.ToList();
			var oldContainer = new HidePerimeterContainer(hidePerimeter, qualityZones, paint);
			ApplicationContainer.Default.Resolve<UniformSplashBannerController>().Show(
					BindImageExtension.Get("HideShot", 48, 48, null) as ImageSource,
					Resources.EnteringWithSpacedEllipsis,
					Resources.HideShot,
					() =>
					{
						document.EditingMode = EditingMode.UsingExternalEditor;
						var result = HidePerimeterDialog.ShowDialog(
								ApplicationContainer.MainWindow, GetHideShotSources(device, document), GetPluginSettings(), oldContainer, PluginWindow_ContentRendered, out var container);
						document.EditingMode = EditingMode.ProjectEditing;
						if (!result)
							return;
						// The edited data replaces the image of the current nest passed in, rather
						// than adding another image.
						document.NestEditor.GetFeature<ChangeNestImage>().ReplaceImageNest(
								new Poly2d(container.HidePerimeter, false), new ReadOnlyCollection<QualityZone>(container.QualityZones), new ReadOnlyCollection<PaintStroke>(container.Paints), document.Project.CurrentNest);
					});
		}

		private bool CanEditHideNest()
		{
			var document = DocumentManager.ActiveDocument as ProjectDocument;
			return document != null
					&& document.CanNestPatterns
					&& document.EditingMode == EditingMode.ProjectEditing
					&& document.Project.CurrentNest.HidePerimeter != null;
		}

		private static HideShotSourcesContainer GetHideShotSources(IVisionSystemDevice device, ProjectDocument document)
		{
			// The perimeter transform provider wraps the document's own transform provider;
			// everything else comes from application settings, the default vision utility and the
			// project's tool map.
			return new HideShotSourcesContainer(device, AppSettings.Default.ProjectorSettings, VisionSystemUtility.Default, AppSettings.Default.VisionSystemSettings,
					AppSettings.Default.HideShotSettings, new PerimeterElementsTransformProvider(document.TransformProvider), document.ProjectDefinition.ToolMap);
		}

		private void Dispatch(Action action)
		{
			// Queues the action at Background priority on the stored dispatcher and returns at
			// once without waiting for it to run.
			_dispatcher.BeginInvoke(action, DispatcherPriority.Background);
		}

		private void AddPipeEvent(NamedPipeEvent pipeEvent)
		{
			// PipeEvents works as a bounded first-in, first-out log. With a maximum of 100 and 100
			// entries, entry 0 is dropped and the new event is appended, so the count stays at
			// 100.
			if (PipeEvents.Count >= MaximumPipeEventCount)
				PipeEvents.RemoveAt(0);
			PipeEvents.Add(pipeEvent);
		}

		public void LogMaterialLibraryEvent(NamedPipeEvent pipeEvent)
		{
			var currentThread = Application.Current.Dispatcher?.Thread;
			// Called on the application's dispatcher thread, the event is added directly. From any
			// other thread, or when there is no application dispatcher, it is queued through
			// Dispatch instead.
			if (currentThread?.Equals(Thread.CurrentThread) == true)
			{
				AddPipeEvent(pipeEvent);
				return;
			}
			Dispatch(() => AddPipeEvent(pipeEvent));
		}

		public void LogMaterialLibraryEvent(string message, string data = null, NamedPipeEventDirection direction = default, NamedPipeEventIcon icon = default)
		{
			// With no pipe, the event is dropped; otherwise the pipe's name tags the event.
			if (_materialLibraryClientContext.Pipe == null)
				return;
			LogMaterialLibraryEvent(new NamedPipeEvent(_materialLibraryClientContext.Pipe.PipeName, message, data, direction, icon));
		}

		private static void MaterialLibraryClientContext_ServerNameChanged(object sender, EventArgs e)
        {
			var context = (NamedPipeClientContext) sender;
			// Persists the server the user selected, so the chosen server name is saved in the
			// settings.
			AppSettings.Default.MaterialLibraryServerName = context.SelectedServerNameItem.ServerName;
        }

		private static void MaterialLibraryClientContext_ServerNamesChanged(object sender, EventArgs e)
        {
			var context = (NamedPipeClientContext) sender;
			// The stored list is cleared and rebuilt from the context, and embedded server entries
			// are left out.
			AppSettings.Default.MaterialLibraryServerNames.Clear();
			AppSettings.Default.MaterialLibraryServerNames.AddRange(
				context.ServerNameItems.Where(i => !i.IsEmbedded));
        }
		
		private void FinishApiHandshake(NamedPipeBase pipe, string data)
		{
			if (MaterialLibraryServerApi == null)
				return;

			// The handshake payload is a newline-separated list of method names, so "A\nB" becomes
			// ["A", "B"].
			MaterialLibraryServerApi.SupportedApiMethods = data
				.Split(new[] { '\n' }).ToList().AsReadOnly();
			
			// Every open project registers as a workspace keyed by its project instance id string.
			// ReadTemplatesAddedToWorkspace and ReadTemplateRemovedFromWorkspace later match
			// workspace ids against that same key.
			foreach (var projectDocument in DocumentManager.Documents.OfType<ProjectDocument>())
			{
				MaterialLibraryServerApi.AddWorkspace(projectDocument.Project.InstanceId.ToString(),
					projectDocument.FileNameOnly, Presentation.Core.Properties.Resources.DropHereToAddToAllProjects,
					Presentation.Core.Properties.Resources.DropHereToAddToSelectedProject,
					projectDocument.Project.Materials.Templates);
			}
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult FinishApiHandshake(NamedPipeBase pipe) {
			// Reads the method list as one string; the handler overload above processes it.
			var data = pipe.ReadString();
			return new NamedPipeApiMethodResult<string>(FinishApiHandshake, data);
		}

		private static void ReadMessage(NamedPipeBase pipe, MessageData data)
        {
			switch(data.MessageType)
            {
				case MessageType.Normal:
					UniformMessageBox.ShowInformation(data.Message);
					break;
				case MessageType.Confirmation:
					UniformMessageBox.ShowConfirmation(data.Message);
					break;
				case MessageType.Warning:
					UniformMessageBox.ShowWarning(data.Message);
					break;
				case MessageType.Error:
					UniformMessageBox.ShowError(data.Message);
					break;
				default:
					// A message type outside the four known values throws
					// ArgumentOutOfRangeException.
					throw new ArgumentOutOfRangeException();
			}
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadMessage(NamedPipeBase pipe)
        {
			// The payload is read as bytes and deserialized into MessageData before the handler
			// chooses the box type.
			var data = pipe.ReadBytesAndDeserialize<MessageData>();
			return new NamedPipeApiMethodResult<MessageData>(ReadMessage, data);
        }

		private void ReadMaterialTemplatesFromGroup(NamedPipeBase pipe, MaterialTemplatesData data) {
			// The data is forwarded to the server API under the function name it answers; a null
			// API ignores it.
			MaterialLibraryServerApi?.ProcessFunctions("GetDefaultMaterialTemplates", data);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadMaterialTemplatesFromGroup(NamedPipeBase pipe) {
			var data = pipe.ReadBytesAndDeserialize<MaterialTemplatesData>();
			return new NamedPipeApiMethodResult<MaterialTemplatesData>(ReadMaterialTemplatesFromGroup, data);
		}

		private void ReadRootMaterialGroupAndDefaultMaterialTemplates(NamedPipeBase pipe, RootGroupAndDefaultTemplatesData data) {
			// Same forwarding pattern as ReadMaterialTemplatesFromGroup, under the
			// root-group-and-defaults function name.
			MaterialLibraryServerApi?.ProcessFunctions("GetRootMaterialGroupAndDefaultMaterialTemplates", data);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadRootMaterialGroupAndDefaultMaterialTemplates(NamedPipeBase pipe) {
			var data = pipe.ReadBytesAndDeserialize<RootGroupAndDefaultTemplatesData>();
			return new NamedPipeApiMethodResult<RootGroupAndDefaultTemplatesData>(ReadRootMaterialGroupAndDefaultMaterialTemplates, data);
		}

		private void ReadMaterialTextureStrip(NamedPipeBase pipe, MaterialTextureStripData data) {
			// Same forwarding pattern for texture strip data.
			MaterialLibraryServerApi?.ProcessFunctions("GetMaterialTextureStrip", data);
        }

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadMaterialTextureStrip(NamedPipeBase pipe) {
			var data = pipe.ReadBytesAndDeserialize<MaterialTextureStripData>();
			return new NamedPipeApiMethodResult<MaterialTextureStripData>(ReadMaterialTextureStrip, data);
		}

		private void ReadTemplatesAddedToWorkspace(NamedPipeBase pipe, TemplatesAddedToWorkspaceData data) {
			var projectDocument = DocumentManager.Documents.OfType<ProjectDocument>()
				.FirstOrDefault(d => d.Project.InstanceId.ToString().Equals(data.WorkspaceId));
			// An unknown workspace id shows a message that ends with that id, and nothing changes.
			if (projectDocument == null)
            {
				UniformMessageBox.ShowInformation(Resources.ProjectDoesNotExistForMaterialDrop + data.WorkspaceId);
				return;
			}
			var projectDocumentMaterialTemplates = projectDocument.MaterialTemplates.ToList();
			// Templates are merged by MaterialId: a match is replaced at the same index, and a new
			// id is appended. For example, [A, B, C] with incoming B' and D becomes [A, B', C, D].
			foreach (var template in data.Templates) {
				var materialTemplate = projectDocumentMaterialTemplates.FirstOrDefault(t => t.MaterialId.Equals(template.MaterialId));
				if (materialTemplate == null)
					projectDocumentMaterialTemplates.Add(template);
				else
                {
					var index = projectDocumentMaterialTemplates.IndexOf(materialTemplate);
					projectDocumentMaterialTemplates.Remove(materialTemplate);
					projectDocumentMaterialTemplates.Insert(index, template);
				}
			}
			// The merged list replaces the project's material list in a single call.
			projectDocument.MaterialManager.ReplaceMaterials(projectDocumentMaterialTemplates);
		}

		[NamedPipeApiMethod]
		private NamedPipeApiMethodResult ReadTemplatesAddedToWorkspace(NamedPipeBase pipe) {
			var data = pipe.ReadBytesAndDeserialize<TemplatesAddedToWorkspaceData>();
			return new NamedPipeApiMethodResult<TemplatesAddedToWorkspaceData>(ReadTemplatesAddedToWorkspace, data);
        }

		private void ReadTemplateRemovedFromWorkspace(NamedPipeBase pipe, TemplateRemovedFromWorkspaceData data) {
			var projectDocument = DocumentManager.Documents.OfType<ProjectDocument>()
				.FirstOrDefault(d => d.Project.InstanceId.ToString().Equals(data.WorkspaceId));
			if (projectDocument == null)
			{
				UniformMessageBox.ShowInformation(Resources.ProjectDoesNotExistForMaterialDrop + data.WorkspaceId);
				return;
			}

			var materialTemplate = projectDocument.Project.Materials.Templates.FirstOrDefault(t => t.MaterialId.Equals(data.MaterialId));
			// A MaterialId that no longer exists in the project is reported to the user instead of
			// being removed.
			if (materialTemplate == null)
			{
				UniformMessageBox.ShowInformation(Resources.MaterialNoLongerExistsInProject);
				return;
			}

			// Only the matched template instance is excluded; the remaining templates keep their
			// order.
			var projectDocumentMaterialTemplates = projectDocument.Project.Materials.Templates.Except(new[] { materialTemplate }).ToList();
			projectDocument.MaterialManager.ReplaceMaterials(projectDocumentMaterialTemplates);
		}
	}
}
