using Quaneren.Core.Geometry;
using Quaneren.Presentation.Imaging;
using Quaneren.Vision.ImageProcessing;

namespace Quaneren.PrintedGraphics.Editor.Elements
{
    /// <summary>
    /// An in-canvas representation of a marker.
    /// </summary>
    public sealed class MarkerElement : Element
    {
        private readonly FiducialLocation _location;

        /// <summary>
        /// Instantiates a new <see cref="MarkerElement"/> object.
        /// </summary>
        /// <param name="location">The value for the <see cref="Element.Location"/> property.</param>
        /// <param name="isMaster">The value for the <see cref="IsMaster"/> property.</param>
        public MarkerElement(Point2d location, bool isMaster = false) : base(location)
        {
            // Markers made from a bare point carry no extra fiducial data and default to a
            // non-master marker.
            _location = new FiducialLocation(location, isMaster, null);
        }

        /// <summary>
        /// Instantiates a new <see cref="MarkerElement"/> object.
        /// </summary>
        /// <param name="location">The marker location and details.</param>
        public MarkerElement(FiducialLocation location) : base(location.Location)
        {
            _location = location;
        }

        /// <summary>
        /// Gets whether the marker is the pattern master.
        /// </summary>
        public bool IsMaster => _location.IsMaster;

        /// <summary>
        /// Gets the component required for processing.
        /// </summary>
        /// <returns>The required component.</returns>
        public FiducialLocation GetFiducialLocation()
        {
            return _location;
        }

        /// <inheritdoc />
        public override Element With(Point2d location)
        {
            // Moving keeps the master flag but builds a fresh fiducial location, so any other data
            // on the original location is dropped.
            return new MarkerElement(location, _location.IsMaster);
        }
    }
}
