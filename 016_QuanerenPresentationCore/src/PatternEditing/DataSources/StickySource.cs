/*
 * Wraps a Sticky object with its visual, keeping it in a readonly field exposed through the Sticky
 * property.
 */
using Quaneren.Presentation.Core.PatternEditing.Tools.Selectors.Ordering;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
    public class StickySource : VisualSource
    {
	    private readonly Sticky _sticky;

	    public StickySource(EntityVisual visual, Sticky sticky)
			: base(visual)
		{
		    _sticky = sticky;
		}

        public Sticky Sticky => _sticky;
    }
}
