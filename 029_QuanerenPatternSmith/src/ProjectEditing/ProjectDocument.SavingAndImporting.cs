using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.FileSystem;
using Quaneren.PatternSmith.Security;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.FileSystem;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Project.Features;
using Unity;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// The document's project, saving and auto-saving, its preview images and the import of other
    /// projects into it.
    /// </summary>
    public sealed partial class ProjectDocument
    {
        #region Document

        public override PresentationProject Project => ProjectDefinition.Project;

        /// <summary>
        /// The full file name, shown as the document's tool tip.
        /// </summary>
        public override string Description => FileName;

        public override string ImageName => FileIcons.GetFileImageName(FileName, 16, "File");

        /// <summary>
        /// A project is saved only with a licence (or during the trial), when the permissions allow
        /// saving and while no external editor holds it.
        /// </summary>
        public override bool CanSave()
        {
            return Rights.Management.CanSaveProject
                   && AppSettings.Default.PermissionSettings.AllowProjectSaving
                   && EditingMode != EditingMode.UsingExternalEditor;
        }

        /// <summary>
        /// Brings the properties tool window of the current editing mode to the front.
        /// </summary>
        public override void ActivateProperties()
        {
            var dockingManager = ApplicationContainer.Default.Resolve<DockingManager>(ApplicationContainer.ProjectEditingName);
            dockingManager.ActivateToolWindow(MainWindowDock.PatternPropertiesSerializationId);
        }

        #endregion

        #region IProjectFileSource

        /// <summary>
        /// Whether the document's file is a project archive on disk.
        /// </summary>
        public bool IsZipFile => File.Exists(FileName) && FileUtilities.HasZipHeader(FileName);

        #endregion

        #region Saving

        public override bool AutoSave(string autoSaveFileName)
        {
            return ProjectFileSupport.SaveProject(autoSaveFileName, this, inAutoSave: true);
        }

        public override void RenderToArchive()
        {
            ProjectFileSupport.RenderDocumentPreviewToProjectArchive(this, null, null, true);
        }

        /// <summary>
        /// Writes the project's preview image to the file, as a PNG.
        /// </summary>
        public override void RenderToFile(string fileName)
        {
            try
            {
                var bitmap = ProjectUtilities.GetBitmapSource(Project, ProjectFileSupport.PreviewImageSize, ProjectDefinition.ToolCollectionSource, AppSettings.Default.ProjectSettings.GetChildSettings<INestSettings>());
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (var result = FileUtilities.CallabexOpenStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    encoder.Save(result.Stream);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// The preview is rendered once the editor has finished building the project's visuals.
        /// </summary>
        public void QueueRenderToFile(string fileName, ImageRendererFormat format)
        {
            _renderToFilePath = fileName;
            _renderToFileFormat = format;
            ProjectEditor.ChangesCompleted += RenderQueuedFile_ChangesCompleted;
        }

        private void RenderQueuedFile_ChangesCompleted(object sender, EventArgs e)
        {
            ProjectEditor.ChangesCompleted -= RenderQueuedFile_ChangesCompleted;

            if (string.IsNullOrEmpty(_renderToFilePath))
                return;

            RenderToFile(_renderToFilePath);
            _renderToFilePath = null;
        }

        #endregion

        #region Importing

        public override void Import(PresentationProject project)
        {
            ProjectEditor.GetFeature<ImportProject>().Import(project, ProjectDefinition.ToolCollection);
        }

        public override void Import(IReadOnlyList<PresentationProject> projects)
        {
            ProjectEditor.GetFeature<ImportProject>().Import(projects, ProjectDefinition.ToolCollection);
        }

        #endregion
    }
}
