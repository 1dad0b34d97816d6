/*
 * Turns a client payload into a group path and a typed MaterialGroupDirection for moving a group,
 * and passes AllowEditing to the base action.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class MoveMaterialGroupInDirectionAction : MaterialLibraryAction
    {
        #region Constructor

        public MoveMaterialGroupInDirectionAction(MaterialLibraryClientApi clientApi, MoveMaterialGroupInDirectionData data)
            : base(clientApi, SecurityRights.AllowEditing)
        {
            GroupPath = data.GroupPath;
            // Enum.Parse is case-sensitive and throws ArgumentException when the text matches no
            // member name. It also accepts a numeric string, even one that has no matching member.
            Direction = (MaterialGroupDirection) Enum.Parse(typeof (MaterialGroupDirection), data.Direction);
        }

        #endregion

        #region Properties

        public string GroupPath { get; }
        public MaterialGroupDirection Direction { get; }
        #endregion
    }
}
