/*
 * Flip fixed to the horizontal direction, which negates the x axis.
 */
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Features
{
    public class FlipHorizontal : Flip
    {
        public FlipHorizontal(IEditor editor)
            : base(editor, FlipDirection.Horizontal)
        {
        }
    }
}
