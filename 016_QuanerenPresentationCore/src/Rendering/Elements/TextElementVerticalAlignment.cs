/*
 * Vertical text alignments; Top, at zero, is the default value.
 */
namespace Quaneren.Presentation.Core.Rendering.Elements
{
    public enum TextElementVerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
