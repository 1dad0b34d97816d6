/*
 * Builds a GroupAddedData record and exposes it as the event payload. The record holds the add
 * action's pipe client information and group path, the change event and the new group's name.
 */
using System;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Actions;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class GroupAddedEventArgs : EventArgs
	{
		#region Public Constructors

		public GroupAddedEventArgs(AddMaterialGroupAction action, NamedPipeChangeEvent changeEvent, string groupName)
		{
			Data = new GroupAddedData(action.Pipe.ClientServerInformation, changeEvent, action.GroupPath, groupName);
		}

		#endregion

		#region Public Properties

		public GroupAddedData Data { get; }

		#endregion
	}
}
