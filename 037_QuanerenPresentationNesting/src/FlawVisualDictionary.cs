/*
 * Maps each flaw of one nest to its visual. The constructors start empty, copy another dictionary
 * into new visuals for a given nest, or index existing visuals by their flaw. The dispose methods
 * release every visual and then empty the map.
 */
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Nesting
{
    public class FlawVisualDictionary : Dictionary<Flaw, FlawVisual>, IDisposable
    {
        public FlawVisualDictionary(Nest nest)
        {
            Nest = nest;
        }

        public FlawVisualDictionary(FlawVisualDictionary dictionary, Nest nest)
        {
            Nest = nest;
            // Each entry gets a new FlawVisual made from the old one, under the same flaw key.
            foreach (var d in dictionary)
                Add(d.Key, new FlawVisual(d.Value, nest));
        }

        public FlawVisualDictionary(Nest nest, IEnumerable<FlawVisual> visuals)
        {
            Nest = nest;
            // Two visuals for the same flaw throw, because Add rejects duplicate keys.
            foreach (var visual in visuals)
                Add(visual.Flaw, visual);
        }

        public void Dispose()
        {
            this.ForEach(i => i.Value.Dispose());
            Clear();
        }

        public void DisposeUnsafe()
        {
            this.ForEach(i => i.Value.DisposeUnsafe());
            Clear();
        }

        public Nest Nest { get; }

        /// <summary>
        /// Flattens the descriptions of all visuals into one sequence.
        /// </summary>
        public IEnumerable<RenderDescription> AllRenderDescriptions => this.SelectMany(p => p.Value.RenderDescriptions);
    }
}
