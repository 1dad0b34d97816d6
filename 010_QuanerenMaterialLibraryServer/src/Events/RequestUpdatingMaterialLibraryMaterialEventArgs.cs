/*
 * Names a material by id together with the template to apply to it, as data for an update request;
 * both values are stored unchecked.
 */
using System;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class RequestUpdatingMaterialLibraryMaterialEventArgs : EventArgs
	{
		#region Public Constructors

		public RequestUpdatingMaterialLibraryMaterialEventArgs(string materialId, MaterialTemplate template)
		{
			MaterialId = materialId;
			Template = template;
		}

		#endregion

		#region Public Properties

		public string MaterialId { get; }

		public MaterialTemplate Template { get; }

		#endregion
	}
}
