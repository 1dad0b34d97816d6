/*
 * Kinds of element outline: a circle, a rectangle or a complex shape.
 */
namespace Quaneren.Presentation.Imaging
{
    public enum ElementPerimeterType
    {
        Circle,
        Rectangle,
        Complex
    }
}
