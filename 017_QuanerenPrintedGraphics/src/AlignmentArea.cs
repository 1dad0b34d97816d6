/*
 * Describes a band covering the middle half of a given length. For remainingLength 40 and
 * canvasOriginX 5, the table positions are 10 to 30 and the canvas positions are 15 to 35.
 */
namespace Quaneren.PrintedGraphics
{
    public class AlignmentArea
    {
        public AlignmentArea(float remainingLength, float canvasOriginX)
        {
            var width = remainingLength * 0.5f;
            // The band starts a quarter of the way in and spans half the length, so it ends three
            // quarters of the way in.
            var center = remainingLength * 0.25f;
            TableMinimumPosition = center;
            TableMaximumPosition = TableMinimumPosition + width;
            Minimum = canvasOriginX + TableMinimumPosition;
            Maximum = canvasOriginX + TableMaximumPosition;
        }

        public float Minimum { get; }
        public float Maximum { get; }
        public float Width => Maximum - Minimum;

        public float TableMinimumPosition { get; }
        public float TableMaximumPosition { get; }
    }
}
