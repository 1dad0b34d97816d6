/*
 * Carries the action that asked for a material group to be added to a workspace. It also holds a
 * read-only list of that group's templates, taken when the object is built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Server.Actions;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class AddMaterialGroupToWorkspaceEventArgs : EventArgs
	{
		#region Public Constructors

		public AddMaterialGroupToWorkspaceEventArgs(AddMaterialGroupToWorkspaceAction action, MaterialGroup group)
		{
			Action = action ?? throw new ArgumentNullException(nameof(action));
			// The list is copied here, so later changes to the group do not show in Templates. A
			// null group fails on this line with a null reference.
			Templates = group.Materials.Select(t => t).ToList().AsReadOnly();
		}

		#endregion

		#region Public Properties

		public AddMaterialGroupToWorkspaceAction Action { get; }

		public ReadOnlyCollection<MaterialTemplate> Templates { get; }

		#endregion
	}
}
