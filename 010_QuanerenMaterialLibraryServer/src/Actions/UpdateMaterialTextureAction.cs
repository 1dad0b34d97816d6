/*
 * Request that pairs material texture update data with texture strip settings and asks the base
 * action for the editing right.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class UpdateMaterialTextureAction : MaterialLibraryAction
    {
        public UpdateMaterialTextureAction(MaterialLibraryClientApi clientApi, UpdateMaterialsTextureData data, TextureStripSettings settings)
            : base(clientApi, SecurityRights.AllowEditing)
        {
            // Unlike settings, data is not null-checked, so Data can be null while
            // TextureStripSettings never is.
            Data = data;
            TextureStripSettings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public UpdateMaterialsTextureData Data { get; }

        public TextureStripSettings TextureStripSettings { get; }
    }
}
