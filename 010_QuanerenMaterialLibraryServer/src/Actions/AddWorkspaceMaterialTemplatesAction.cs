/*
 * Carries templates that a named workspace adds to the library, with the destination group path, a
 * library option and texture strip settings, under the AllowAddingProjectMaterials right. The
 * template sequence is copied into a read-only list when the action is built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Server.Data;
// ReSharper disable PossibleUnintendedReferenceComparison

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class AddWorkspaceMaterialTemplatesAction : MaterialLibraryAction
    {
        #region Constructor

        public AddWorkspaceMaterialTemplatesAction(string workspaceName, MaterialLibraryClientApi clientApi,
            IEnumerable<MaterialTemplate> templates, string destinationGroupPath, WorkspaceLibraryOption libraryOption,
            TextureStripSettings textureStripSettings) :
            base(clientApi, SecurityRights.AllowAddingProjectMaterials)
        {
            WorkspaceName = workspaceName;
            // ToList enumerates the sequence once, here. Later changes to the caller's collection,
            // or a lazy query, do not affect Templates, and an empty sequence gives an empty list.
            Templates = templates.ToList().AsReadOnly();
            DestinationGroupPath = destinationGroupPath;
            LibraryOption = libraryOption;
            TextureStripSettings = textureStripSettings ?? throw new ArgumentNullException(nameof(textureStripSettings));
        }

        #endregion

        #region Properties

        public string WorkspaceName { get; }
        public ReadOnlyCollection<MaterialTemplate> Templates { get; }
        public string DestinationGroupPath { get; }
        public WorkspaceLibraryOption LibraryOption { get; }
        public TextureStripSettings TextureStripSettings { get; }

        #endregion
    }
}
