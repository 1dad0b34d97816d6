/*
 * Maps each nest to its material visual and lets the owner re-key a visual or dispose all of them
 * together.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Nesting
{
    public class NestMaterialVisualDictionary : Dictionary<Quaneren.Core.Nesting.Nest, MaterialVisual>, IDisposable
    {
        public void ReplaceNest(Quaneren.Core.Nesting.Nest oldNest, Quaneren.Core.Nesting.Nest newNest)
        {
            // The indexer throws if oldNest is absent, and Add throws if newNest is already a key.
            var visual = this[oldNest];
            Remove(oldNest);
            Add(newNest, visual);
        }
        public void Dispose()
        {
            // Every visual is disposed before the entries are cleared.
            this.ForEach(i => i.Value.Dispose());
            Clear();
        }
    }
}
