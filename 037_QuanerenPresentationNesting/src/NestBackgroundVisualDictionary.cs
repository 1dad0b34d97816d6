/*
 * Holds one background visual per nest; Dispose releases each visual and then clears the map.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Nesting
{
    public class NestBackgroundVisualDictionary : Dictionary<Nest, BackgroundVisual>, IDisposable
    {
        /// <summary>
        /// Moves the visual to the new key. A missing old nest throws from the indexer. An existing
        /// new key throws from Add after the old entry is already removed.
        /// </summary>
        public void ReplaceNest(Nest oldNest, Nest newNest)
        {
            BackgroundVisual value = this[oldNest];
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
