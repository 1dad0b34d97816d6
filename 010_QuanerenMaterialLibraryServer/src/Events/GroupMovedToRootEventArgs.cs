/*
 * Turns a move-to-root action and its change event into a GroupMovedToRootData record holding the
 * pipe client information and the group path. A null action fails with a null reference.
 */
using System;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Actions;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class GroupMovedToRootEventArgs : EventArgs
	{
		#region Public Constructors

		public GroupMovedToRootEventArgs(MoveMaterialGroupToRootAction action, NamedPipeChangeEvent changeEvent)
		{
			Data = new GroupMovedToRootData(action.Pipe.ClientServerInformation, changeEvent, action.GroupPath);
		}

		#endregion

		#region Public Properties

		public GroupMovedToRootData Data { get; }

		#endregion
	}
}
