using System.ComponentModel;
using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Imaging;

namespace Plugin.HideShot.Editor
{
    /// <summary>
    /// Stores <see cref="MarkerElement"/>s and their visuals and manages the mapping between them.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This dictionary monitors the visuals to see if they've been selected and keeps track of which elements are
    /// selected and which are not.
    /// </para>
    /// </remarks>
    public class MarkerVisualDictionary : SelectableVisualDictionary<Element, Element, ElementVisual>
    {
        /// <inheritdoc />
        protected override Element GetKey(Element model)
        {
            // Each element is its own key, so lookups rely on the element's equality; two equal
            // elements would collide in the dictionary.
            return model;
        }

        /// <inheritdoc />
        protected override Element GetModel(ElementVisual visual)
        {
            // Maps a visual back to the element it draws, which is also the key used by GetKey.
            return visual.Element;
        }

        /// <inheritdoc />
        protected override void SetupNewItem(Element pattern)
        {
            // The visual must already be stored under this element before setup runs, or the
            // lookup throws.
            var visual = _dictionary[pattern];

            // Each new element lands in exactly one of the selected or unselected sets, matching
            // the visual's state at the time it was added.
            if (visual.IsSelected)
                _selected.Add(pattern);
            else
                _unselected.Add(pattern);

            // After the initial sort, later selection changes on the visual keep the two sets in
            // step through this handler.
            visual.IsSelectedChanged += Visual_IsSelectedChanged;
        }
    }
}
