/*
 * Requests removal of the material group at GroupPath and passes AllowRemoving to the base action.
 * The IsDefault flag and the path are stored exactly as the caller gave them, with no validation.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

// ReSharper disable PossibleUnintendedReferenceComparison

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class RemoveMaterialGroupAction : MaterialLibraryAction
    {
        #region Constructor

        public RemoveMaterialGroupAction(MaterialLibraryClientApi clientApi, string groupPath, bool isDefault)
            : base(clientApi, SecurityRights.AllowRemoving)
        {
            GroupPath = groupPath;
            IsDefault = isDefault;
        }

        #endregion

        #region Properties

        public string GroupPath { get; }

        public bool IsDefault { get; }
        #endregion
    }
}
