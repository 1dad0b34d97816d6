/*
 * Turns a remove-group action and its change event into a GroupRemovedData record holding the pipe
 * client information and the removed group's path.
 */
using System;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Actions;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class GroupRemovedEventArgs : EventArgs
	{
		#region Public Constructors

		public GroupRemovedEventArgs(RemoveMaterialGroupAction action, NamedPipeChangeEvent changeEvent)
		{
			Data = new GroupRemovedData(action.Pipe.ClientServerInformation, changeEvent, action.GroupPath);
		}

		#endregion

		#region Public Properties

		public GroupRemovedData Data { get; }

		#endregion
	}
}
