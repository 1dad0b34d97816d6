/*
 * Turns a rename action into a GroupRenamedData record. The record holds the pipe client
 * information, the group path and new name from the action's data, and the change event.
 */
using System;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Actions;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class GroupRenamedEventArgs : EventArgs
	{
		#region Public Constructors

		public GroupRenamedEventArgs(RenameMaterialGroupAction action, NamedPipeChangeEvent changeEvent)
		{
			Data = new GroupRenamedData(action.Pipe.ClientServerInformation, changeEvent, action.Data.GroupPath, action.Data.NewName);
		}

		#endregion

		#region Public Properties

		public GroupRenamedData Data { get; }

		#endregion
	}
}
