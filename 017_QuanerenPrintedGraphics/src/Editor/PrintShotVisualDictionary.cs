using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Imaging;

namespace Quaneren.PrintedGraphics.Editor
{
    /// <summary>
    /// Tracks element visuals by their element, splitting them into selected and unselected sets as
    /// they are added.
    /// </summary>
    public class
        PrintShotVisualDictionary : SelectableVisualDictionary<Element, Element, ElementVisual>
    {
        #region Protected Methods

        // We ALWAYS have to use the exact instance of element in our visual, so model and
        // key argument are the same thing and visual is simply visual.Element
        protected override Element GetKey(Element model) { return model; }

        protected override Element GetModel(ElementVisual visual) { return visual.Element; }

        /// <summary>
        /// The visual must already be in _dictionary under this element, or the lookup throws; it
        /// is filed by its current selection state and then tracks later changes.
        /// </summary>
        protected override void SetupNewItem(Element element)
        {
            var visual = _dictionary[element];

            if (visual.IsSelected)
                _selected.Add(element);
            else
                _unselected.Add(element);

            visual.IsSelectedChanged += Visual_IsSelectedChanged;
        }

        #endregion
    }
}
