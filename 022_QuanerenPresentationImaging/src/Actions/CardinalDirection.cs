/*
 * The four directions the arrow-key nudge actions move selections in.
 */
namespace Quaneren.Presentation.Imaging.Actions
{
    public enum CardinalDirection
    {
        Left,
        Right,
        Up,
        Down
    }
}
