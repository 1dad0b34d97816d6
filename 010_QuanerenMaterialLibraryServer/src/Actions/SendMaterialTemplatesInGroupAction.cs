/*
 * Carries a client's MaterialTemplatesInGroupData query for the templates of one group, passing
 * SecurityRights.None to the base action; the payload is stored as passed, unchecked.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendMaterialTemplatesInGroupAction : MaterialLibraryAction
    {
        #region Constructor

        public SendMaterialTemplatesInGroupAction(MaterialLibraryClientApi clientApi, MaterialTemplatesInGroupData data)
            : base(clientApi, SecurityRights.None)
        {
            Data = data;
        }

        #endregion

        #region Properties

        public MaterialTemplatesInGroupData Data { get; }

        #endregion
    }
}
