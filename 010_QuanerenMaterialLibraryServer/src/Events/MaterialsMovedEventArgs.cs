/*
 * Event data for templates moved into a group, carrying the client information from the move
 * action's Pipe, the templates, their texture strip bytes and the change events.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Server.Actions;
// ReSharper disable PossibleUnintendedReferenceComparison

namespace Quaneren.MaterialLibrary.Server.Events
{
    public class MaterialsMovedEventArgs : EventArgs
    {
        public MaterialsMovedEventArgs(MoveMaterialTemplatesAction action, string groupPath,
            List<MaterialTemplate> templates, Dictionary<string, byte[]> textureStripImageBytes, params NamedPipeChangeEvent[] changeEvents)
        {
            Data = new MaterialsMovedData(action.Pipe.ClientServerInformation, groupPath, templates, textureStripImageBytes, changeEvents);
        }

        public MaterialsMovedData Data { get; }
    }
}
