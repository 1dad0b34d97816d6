/*
 * Packs a conflict between a library template and a workspace template into one data record, along
 * with the source and destination group paths and client information. The remaining templates are
 * passed on only as a lazy sequence of their material ids. A null remainingTemplates makes Select
 * throw ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class RequestResolvingMaterialLibraryConflictEventArgs : EventArgs
	{
		#region Public Constructors

		public RequestResolvingMaterialLibraryConflictEventArgs(NamedPipeClientServerInformation clientInformation, string sourceGroupPath, string destinationGroupPath, MaterialTemplate libraryTemplate, MaterialTemplate workspaceTemplate, IEnumerable<MaterialTemplate> remainingTemplates)
		{
			Data = new RequestResolvingMaterialLibraryConflictData(clientInformation, sourceGroupPath, destinationGroupPath, libraryTemplate, workspaceTemplate, remainingTemplates.Select(t => t.MaterialId));
		}

		#endregion

		#region Public Properties

		public RequestResolvingMaterialLibraryConflictData Data { get; }

		#endregion
	}
}
