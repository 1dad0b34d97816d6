/*
 * Event data for a newly added template, built from the add action, the change event and the
 * template.
 */
using System;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Server.Actions;
// ReSharper disable PossibleUnintendedReferenceComparison

namespace Quaneren.MaterialLibrary.Server.Events
{
    public class MaterialAddedEventArgs : EventArgs
    {
        public MaterialAddedEventArgs(AddMaterialTemplateAction action, NamedPipeChangeEvent changeEvent, MaterialTemplate template)
        {
            // The client information comes from the action's Pipe and the group from
            // action.GroupPath, while the template supplies the remaining fields.
            Data = new MaterialAddedData(action.Pipe.ClientServerInformation, changeEvent, action.GroupPath, template.MaterialId,
                template.FriendlyName, template.Color, template.IsHideMaterial);
        }

        public MaterialAddedData Data { get; }
    }
}
