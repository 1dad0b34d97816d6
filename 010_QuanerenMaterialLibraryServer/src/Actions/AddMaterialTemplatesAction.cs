/*
 * Bundles a client's batch of templates to add with the texture strip settings to use, and passes
 * AllowCreating to the base action.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class AddMaterialTemplatesAction : MaterialLibraryAction
    {
        #region Constructor

        public AddMaterialTemplatesAction(MaterialLibraryClientApi clientApi, AddMaterialTemplatesData data,
            TextureStripSettings textureStripSettings)
            : base(clientApi, SecurityRights.AllowCreating)
        {
            Data = data;
            // Data is stored exactly as passed, while a null textureStripSettings throws
            // ArgumentNullException, so TextureStripSettings is never null.
            TextureStripSettings = textureStripSettings ?? throw new ArgumentNullException(nameof(textureStripSettings));
        }

        #endregion 

        #region Properties

        public AddMaterialTemplatesData Data { get;  }

        public TextureStripSettings TextureStripSettings { get; }
        #endregion
    }
}
