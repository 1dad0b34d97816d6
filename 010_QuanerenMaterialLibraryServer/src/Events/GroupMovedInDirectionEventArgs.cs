/*
 * Packs a move-in-direction action's pipe client information, group path and direction, plus the
 * change event, into a GroupMovedInDirectionData record. Only that record is kept, not the action.
 */
using System;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Actions;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class GroupMovedInDirectionEventArgs : EventArgs
	{
		#region Public Constructors

		public GroupMovedInDirectionEventArgs(MoveMaterialGroupInDirectionAction action, NamedPipeChangeEvent changeEvent)
		{
			Data = new GroupMovedInDirectionData(action.Pipe.ClientServerInformation, changeEvent, action.GroupPath, action.Direction);
		}

		#endregion

		#region Public Properties

		public GroupMovedInDirectionData Data { get; }

		#endregion
	}
}
