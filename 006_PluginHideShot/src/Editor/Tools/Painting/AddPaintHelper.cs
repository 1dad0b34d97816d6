/*
 * Read-only holder that pairs a map of paint layers to their visuals with a flag saying whether a
 * collection-changed event should be raised.
 */
using System.Collections.Generic;
using Plugin.HideShot.Editor.Visuals;

namespace Plugin.HideShot.Editor.Tools.Painting
{
    internal sealed class AddPaintHelper
    {
        public AddPaintHelper(IReadOnlyDictionary<PaintLayer, PaintVisual> layers, bool raiseCollectionChangedEvent)
        {
            Layers = layers;
            RaiseCollectionChangedEvent = raiseCollectionChangedEvent;
        }

        public IReadOnlyDictionary<PaintLayer, PaintVisual> Layers { get; }
        public bool RaiseCollectionChangedEvent { get; }
    }
}
