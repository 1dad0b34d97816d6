/*
 * Flip fixed to the vertical direction, which negates the y axis.
 */
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Features
{
    public class FlipVertical : Flip
    {
        public FlipVertical(IEditor editor)
            : base(editor, FlipDirection.Vertical)
        {
        }
    }
}
