/*
 * Carries a client's SelectMaterialData request to select a material, passing SecurityRights.None
 * to the base action; the payload is kept exactly as given, without a null check.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendSelectMaterialAction : MaterialLibraryAction
    {
        #region Constructor

        public SendSelectMaterialAction(MaterialLibraryClientApi clientApi, SelectMaterialData data) :
            base(clientApi, SecurityRights.None)
        {
            Data = data;
        }

        #endregion

        #region Properties

        public SelectMaterialData Data { get; }

        #endregion
    }
}
