/*
 * Carries a client's SendDiscreteArchiveData request for a discrete archive and passes
 * SecurityRights.None to the base action. The payload is kept exactly as given, with no null
 * check.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SendDiscreteArchiveAction : MaterialLibraryAction
    {
        #region Constructor

        public SendDiscreteArchiveAction(MaterialLibraryClientApi clientApi, SendDiscreteArchiveData data) :
            base(clientApi, SecurityRights.None)
        {
            Data = data;
        }

        #endregion

        #region Properties

        public SendDiscreteArchiveData Data { get; }

        #endregion
    }
}
