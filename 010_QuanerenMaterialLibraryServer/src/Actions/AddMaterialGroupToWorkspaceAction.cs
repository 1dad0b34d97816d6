/*
 * Wraps a client's request to add a material group to a workspace, passing SecurityRights.None to
 * the base action as the required rights.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;
// ReSharper disable PossibleUnintendedReferenceComparison

namespace Quaneren.MaterialLibrary.Server.Actions
{
  public class AddMaterialGroupToWorkspaceAction : MaterialLibraryAction
  {
    #region Constructor

    public AddMaterialGroupToWorkspaceAction(MaterialLibraryClientApi clientApi, AddGroupToWorkspaceData data)
        : base(clientApi, SecurityRights.None)
    {
        // A null data argument throws ArgumentNullException here, so Data is never null once the
        // action exists.
        Data = data ?? throw new ArgumentNullException(nameof(data));
    }

    #endregion

    #region Properties

    public AddGroupToWorkspaceData Data { get; }

    #endregion
    }
}
