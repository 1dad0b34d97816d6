/*
 * Defines the two brush shapes and the three paint tool kinds passed to the editor's
 * BeginPainting.
 */
namespace Quaneren.CadShotVision.Tools.Painting
{
    public enum BrushType
    {
        Circle,
        Square
    }

    public enum PaintToolType
    {
        Freehand,
        Line,
        Erase
    }
}
