/*
 * Maps each nest to its flaw visual dictionary. The copy constructor builds new per-nest
 * dictionaries that hold the same FlawVisual objects. Dispose releases each inner dictionary
 * before clearing.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.ExtensionMethods;
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Nesting
{
    public class NestFlawVisualDictionary : Dictionary<Nest, FlawVisualDictionary>, IDisposable
    {
        public NestFlawVisualDictionary() { }

        public NestFlawVisualDictionary(NestFlawVisualDictionary dictionary)
        {
            foreach (var d in dictionary) Add(d.Key, new FlawVisualDictionary(d.Value.Nest, d.Value.Values));
        }

        /// <summary>
        /// Moves the inner dictionary to the new key unchanged; its own Nest property still names
        /// the old nest.
        /// </summary>
        public void ReplaceNest(Nest oldNest, Nest newNest)
        {
            FlawVisualDictionary value = this[oldNest];
            Remove(oldNest);
            Add(newNest, value);
        }

        public void Dispose()
        {
            this.ForEach(i => i.Value.Dispose());
            Clear();
        }
    }
}
