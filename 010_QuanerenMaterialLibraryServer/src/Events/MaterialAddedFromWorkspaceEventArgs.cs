/*
 * Forwards one set of values into a single MaterialAddedFromWorkspaceData record. They are the
 * pipe client information, target group path, new basic material data string, existing material
 * ids and change events. Because of params, zero events are allowed.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class MaterialAddedFromWorkspaceEventArgs : EventArgs
	{
		#region Public Constructors

		public MaterialAddedFromWorkspaceEventArgs(NamedPipeClientServerInformation clientInformation, string groupPath, string newBasicMaterialData, IEnumerable<string> existingMaterialIds, params NamedPipeChangeEvent[] changeEvents)
		{
			Data = new MaterialAddedFromWorkspaceData(clientInformation, groupPath, newBasicMaterialData, existingMaterialIds, changeEvents);
		}

		#endregion

		#region Public Properties

		public MaterialAddedFromWorkspaceData Data { get; }

		#endregion
	}
}
