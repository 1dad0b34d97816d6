/*
 * Builds a MaterialsAddedData record from the add-templates action's pipe client information, the
 * group path, the added templates, texture strip image bytes keyed by string and the change
 * events. Only the action's client information is read; the action itself is not kept.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Server.Actions;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class MaterialsAddedEventArgs : EventArgs
	{
		#region Public Constructors

		public MaterialsAddedEventArgs(AddMaterialTemplatesAction action, string groupPath, List<MaterialTemplate> templates, Dictionary<string, byte[]> textureStripImageBytes, params NamedPipeChangeEvent[] changeEvents)
		{
			Data = new MaterialsAddedData(action.Pipe.ClientServerInformation, groupPath, templates, textureStripImageBytes, changeEvents);
		}

		#endregion

		#region Public Properties

		public MaterialsAddedData Data { get; }

		#endregion
	}
}
