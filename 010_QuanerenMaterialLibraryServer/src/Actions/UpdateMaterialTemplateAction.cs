/*
 * Request that pairs material template update data with texture strip settings and asks the base
 * action for the editing right.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class UpdateMaterialTemplateAction : MaterialLibraryAction
    {
        public UpdateMaterialTemplateAction(MaterialLibraryClientApi clientApi, UpdateMaterialTemplateData data, TextureStripSettings settings)
            : base(clientApi, SecurityRights.AllowEditing)
        {
            // The two arguments are checked in order, so a null data throws before settings is
            // looked at; once built, neither Data nor TextureStripSettings is ever null.
            Data = data ?? throw new ArgumentNullException(nameof(data));
            TextureStripSettings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public UpdateMaterialTemplateData Data { get; }

        public TextureStripSettings TextureStripSettings { get; }
    }
}
