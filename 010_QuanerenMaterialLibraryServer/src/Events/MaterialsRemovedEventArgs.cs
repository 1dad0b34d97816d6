/*
 * Event data for removed templates: the client information from the remove action's Pipe, the
 * removed IDs, and zero or more change events gathered through params.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Actions;
// ReSharper disable PossibleUnintendedReferenceComparison

namespace Quaneren.MaterialLibrary.Server.Events
{
    public class MaterialsRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// The removed IDs come in as a separate list and are not read from action.MaterialIds.
        /// </summary>
        public MaterialsRemovedEventArgs(RemoveMaterialTemplatesAction action, List<string> materialIds, params NamedPipeChangeEvent[] changeEvents)
        {
            Data = new MaterialsRemovedData(action.Pipe.ClientServerInformation, materialIds, changeEvents);
        }

        public MaterialsRemovedData Data { get; }
    }
}
