/*
 * Carries a client's texture strip query together with a quality level, passing
 * SecurityRights.None to the base action. The query and the quality level are both stored without
 * validation or range checks.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendMaterialTextureStripAction : MaterialLibraryAction
    {
        #region Constructors

        public SendMaterialTextureStripAction(MaterialLibraryClientApi clientApi, MaterialTextureStripQueryData data, int qualityLevel) :
            base(clientApi, SecurityRights.None)
        {
            Data = data;
            QualityLevel = qualityLevel;
        }

        #endregion

        #region Properties

        public MaterialTextureStripQueryData Data { get; }

        public int QualityLevel { get; }

        #endregion
    }
}
