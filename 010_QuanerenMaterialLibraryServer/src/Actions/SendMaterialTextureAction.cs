/*
 * Carries a client's MaterialTextureQueryData request for a material texture and passes
 * SecurityRights.None to the base action; the query is stored as given, without checks.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendMaterialTextureAction : MaterialLibraryAction
    {
        #region Constructors

        public SendMaterialTextureAction(MaterialLibraryClientApi clientApi, MaterialTextureQueryData data) :
            base(clientApi, SecurityRights.None)
        {
            Data = data;
        }

        #endregion

        #region Properties

        public MaterialTextureQueryData Data { get; }

        #endregion
    }
}
