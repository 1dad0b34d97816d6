/*
 * Carries a client's GetMaterialsData query with the texture strip settings to use, passing
 * SecurityRights.None to the base action.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendMaterialsAction : MaterialLibraryAction
    {
        #region Constructor

        public SendMaterialsAction(MaterialLibraryClientApi clientApi, GetMaterialsData data, TextureStripSettings settings) :
            base(clientApi, SecurityRights.None)
        {
            // Both arguments are checked, and either one being null throws ArgumentNullException,
            // so Data and TextureStripSettings are never null afterwards.
            Data = data ?? throw new ArgumentNullException(nameof(data));
            TextureStripSettings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        #endregion

        #region Properties

        public GetMaterialsData Data { get; }
        public TextureStripSettings TextureStripSettings { get; }
        #endregion
    }
}
