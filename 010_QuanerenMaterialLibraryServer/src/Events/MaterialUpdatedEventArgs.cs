/*
 * Event data for an edited template that combines the client information from the action's pipe
 * with the old ID and the template now held in the action's data.
 */
using System;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Actions;

namespace Quaneren.MaterialLibrary.Server.Events
{
    public class MaterialUpdatedEventArgs : EventArgs
    {
        public MaterialUpdatedEventArgs(UpdateMaterialTemplateAction action,
            NamedPipeChangeEvent changeEvent, string groupPath, string oldMaterialId, byte[] textureStripImageBytes)
        {
            // oldMaterialId arrives separately, while the new ID is read from
            // action.Data.Template, so the data carries both.
            Data = new MaterialUpdatedData(action.Pipe.ClientServerInformation, changeEvent, groupPath, oldMaterialId,
                action.Data.Template.MaterialId, action.Data.Template.FriendlyName, action.Data.Template.Color,
                action.Data.Template.IsHideMaterial, textureStripImageBytes);
        }

        public MaterialUpdatedData Data { get; }
    }
}
