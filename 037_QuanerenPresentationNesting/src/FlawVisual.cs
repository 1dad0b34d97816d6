/*
 * Concrete flaw visual: one constructor builds render data from a flaw, the other starts from an
 * existing visual's flaw and render descriptions for another nest.
 */
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Nesting
{
    public class FlawVisual : FlawVisualBuilder
    {
        public FlawVisual(IEditor editor, Nest nest, Flaw flaw) : base(editor, nest, flaw) { }

        public FlawVisual(FlawVisual visual, Nest nest) : base(visual, nest) { }
    }
}
