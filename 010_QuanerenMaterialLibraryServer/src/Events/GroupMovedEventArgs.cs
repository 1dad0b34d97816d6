/*
 * Builds a GroupMovedData record from the move action's pipe client information, its source and
 * destination group paths, and the change event. The action is read only during construction and
 * is not kept.
 */
using System;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Actions;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class GroupMovedEventArgs : EventArgs
	{
		#region Public Constructors

		public GroupMovedEventArgs(MoveMaterialGroupAction action, NamedPipeChangeEvent changeEvent)
		{
			Data = new GroupMovedData(action.Pipe.ClientServerInformation, changeEvent, action.Data.SourceGroupPath, action.Data.DestinationGroupPath);
		}

		#endregion

		#region Public Properties

		public GroupMovedData Data { get; }

		#endregion
	}
}
