/*
 * Event data for a changed or removed texture strip. Each argument passes straight into a
 * MaterialTextureUpdatedData instance, which subscribers read through Data.
 */
using System;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;

namespace Quaneren.MaterialLibrary.Server.Events
{
    public class MaterialTextureUpdatedEventArgs : EventArgs
    {
        public MaterialTextureUpdatedEventArgs(NamedPipeClientServerInformation clientInformation, NamedPipeChangeEvent changeEvent,
            string materialId, byte[] textureStripImageBytes, bool isRemoved)
        {
            Data = new MaterialTextureUpdatedData(clientInformation, changeEvent, materialId, textureStripImageBytes, isRemoved);
        }

        public MaterialTextureUpdatedData Data { get; }
    }
}
