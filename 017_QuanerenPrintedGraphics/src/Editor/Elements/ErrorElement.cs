using Quaneren.Core.Geometry;
using Quaneren.Presentation.Imaging;
using Quaneren.Vision.ImageProcessing;

namespace Quaneren.PrintedGraphics.Editor.Elements
{
    /// <summary>
    /// An <see cref="Element"/> indicating an error occurred when processing markers.
    /// </summary>
    public sealed class ErrorElement : Element
    {
        /// <summary>
        /// Instantiates a new <see cref="ErrorElement"/> object.
        /// </summary>
        /// <param name="error">The value for the <see cref="Error"/> property.</param>
        public ErrorElement(FiducialError error) : base(error.Location)
        {
            // The base location is taken from error.Location, so a null error throws before this
            // line runs.
            Error = error;
        }

        /// <summary>
        /// Gets the description of the error.
        /// </summary>
        public FiducialError Error { get; }

        /// <inheritdoc />
        public override Element With(Point2d location)
        {
            // Moving keeps the mapped location and the error type and changes only the image
            // location, so a dragged error still refers to the same mapped point.
            return new ErrorElement(new FiducialError(location, Error.MappedLocation, Error.ErrorType));
        }
    }
}
