/*
 * Checks how a clone of a scaled BitmapElement behaves when it is rescaled.
 */
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;
using Xunit;

namespace Quaneren.Tests.PresentationCore
{
    public class BitmapElementTests
    {
        [Fact]
        public void ClonedBitmapScalesBackToItsDestination()
        {
            var destination = new RectangleF(0, 0, 100, 50);
            var element = new BitmapElement("bitmap", destinationRectangle: destination);
            element.ScaleBitmap(2);

            var clone = new BitmapElement(element);
            // The source was scaled by 2 before cloning. Scaling the clone by 1 must give back the
            // plain destination, so scaling starts from the destination rectangle and does not
            // compound on the copied scaled one.
            clone.ScaleBitmap(1);

            Assert.Equal(destination, clone.ScaledDestinationRectangle);
        }
    }
}
