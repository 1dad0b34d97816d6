/*
 * Base for actions that pair a MaterialLibraryClientApi with the SecurityRights they require;
 * rights default to None.
 */
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Actions;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Class that encapsulates a single ClientApi <-> Server action
    /// </summary>
    public abstract class MaterialLibraryAction
    {
        protected MaterialLibraryAction()
        {
            SecurityRights = SecurityRights.None;
        }

        protected MaterialLibraryAction(MaterialLibraryClientApi clientApi, SecurityRights securityRights = SecurityRights.None)
        {
            ClientApi = clientApi;
            SecurityRights = securityRights;
        }

        public MaterialLibraryClientApi ClientApi { get; }
        /// <summary>
        /// Null when the action was built without a client, because the parameterless constructor
        /// leaves ClientApi null.
        /// </summary>
        public NamedPipeBase Pipe => ClientApi?.Pipe;
        public SecurityRights SecurityRights { get; }
    }
}
