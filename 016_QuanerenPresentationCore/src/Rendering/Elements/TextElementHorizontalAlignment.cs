/*
 * Horizontal text alignments; Left, at zero, is the default value.
 */
namespace Quaneren.Presentation.Core.Rendering.Elements
{
    public enum TextElementHorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
