/*
 * Carries a request to move material templates with the texture strip settings to use, under
 * AllowEditing. MaterialsMovedEventArgs later reads this action's Pipe when it reports the move.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class MoveMaterialTemplatesAction : MaterialLibraryAction
    {
        #region Constructor

        public MoveMaterialTemplatesAction(MaterialLibraryClientApi clientApi, MoveMaterialTemplatesData data, TextureStripSettings textureStripSettings)
            : base(clientApi, SecurityRights.AllowEditing)
        {
            Data = data;
            // A null textureStripSettings throws ArgumentNullException, while Data is stored
            // exactly as passed.
            TextureStripSettings = textureStripSettings ?? throw new ArgumentNullException(nameof(textureStripSettings));
        }

        #endregion

        #region Properties

        public MoveMaterialTemplatesData Data { get; }

        public TextureStripSettings TextureStripSettings { get; }

        #endregion
    }
}
