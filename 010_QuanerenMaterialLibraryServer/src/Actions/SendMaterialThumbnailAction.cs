/*
 * Carries a client's MaterialThumbnailQueryData request for a material thumbnail, passing
 * SecurityRights.None to the base action; the query is stored as given, without checks.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendMaterialThumbnailAction : MaterialLibraryAction
    {
        #region Constructors

        public SendMaterialThumbnailAction(MaterialLibraryClientApi clientApi, MaterialThumbnailQueryData data) :
            base(clientApi, SecurityRights.None)
        {
            Data = data;
        }

        #endregion

        #region Properties

        public MaterialThumbnailQueryData Data { get; }

        #endregion
    }
}
