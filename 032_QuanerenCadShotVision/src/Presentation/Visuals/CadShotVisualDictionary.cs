using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Utilities;
using Quaneren.Presentation.Imaging;

namespace Quaneren.CadShotVision.Presentation.Visuals
{
	/// <summary>
	/// A dictionary of <see cref="Element"/> to <see cref="ElementVisual"/> that attaches
	/// itself to visuals when they are added and maintains a list of "selected" and "unselected" elements
	/// based on their visual <see cref="ElementVisual.IsSelected"/> property.
	/// </summary>
	public class CadShotVisualDictionary : SelectableVisualDictionary<Element, Element, ElementVisual>
	{
		protected override Element GetKey(Element model)
		{
			return model;
		}

		protected override Element GetModel(ElementVisual visual)
		{
			return visual.Element;
		}

		/// <summary>
		/// Sorts a newly added element into the selected or unselected list from its visual's
		/// current flag. The handler subscribed here then keeps the lists in step, so it must be
		/// attached exactly once per added item.
		/// </summary>
		protected override void SetupNewItem(Element element)
		{
			var visual = _dictionary[element];

			if (visual.IsSelected)
			{
				_selected.Add(element);
			}
			else
			{
				_unselected.Add(element);
			}
			visual.IsSelectedChanged += Visual_IsSelectedChanged;
		}
	}
}
