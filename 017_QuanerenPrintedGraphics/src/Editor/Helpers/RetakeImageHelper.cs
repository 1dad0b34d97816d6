using Quaneren.Vision.ImageProcessing;
using System.Collections.Generic;
using System.Drawing;

namespace Quaneren.PrintedGraphics.Editor.Helpers
{
    /// <summary>
    /// Contains information about an updated image.
    /// </summary>
    public class RetakeImageHelper
    {
        /// <summary>
        /// Instantiates a new <see cref="RetakeImageHelper"/> object.
        /// </summary>
        /// <param name="setupMasterMarkerSelection">Whether to setup master marker-selection due to editor having no master markers after image-retake.</param>
        /// <param name="image">The new image.</param>
        /// <param name="verticalSeparators">The new vertical separator locations.</param>
        /// <param name="horizontalSeparators">The new horizontal separator locations.</param>
        /// <param name="circleLocations">The new marker locations.</param>
        public RetakeImageHelper(bool setupMasterMarkerSelection, Bitmap image, IReadOnlyList<double> verticalSeparators, IReadOnlyList<double> horizontalSeparators, IReadOnlyList<ImageCircleLocation> circleLocations)
        {
            // The flag is fixed when the image is retaken. It asks the editor to set up master
            // marker selection because no master marker remains after the retake.
            SetupMasterMarkerSelection = setupMasterMarkerSelection;
            // The bitmap is held by reference and is not disposed here, so whoever owns this
            // helper decides when the image is released.
            Image = image;
            // Separator positions are single coordinates: vertical ones give positions across the
            // image and horizontal ones give positions down it. Either list may be empty when no
            // separators exist.
            VerticalSeparators = verticalSeparators;
            HorizontalSeparators = horizontalSeparators;
            CircleLocations = circleLocations;
        }

        /// <summary>
        /// Gets whether to setup master marker-selection due to editor having no master markers after image-retake.
        /// </summary>
        public bool SetupMasterMarkerSelection { get; }

        /// <summary>
        /// Gets the new image.
        /// </summary>
        public Bitmap Image { get; }

        /// <summary>
        /// Gets the new vertical separator locations.
        /// </summary>
        public IReadOnlyList<double> VerticalSeparators { get; }

        /// <summary>
        /// Gets the new horizontal separator locations.
        /// </summary>
        public IReadOnlyList<double> HorizontalSeparators { get; }

        /// <summary>
        /// Gets the new marker locations.
        /// </summary>
        public IReadOnlyList<ImageCircleLocation> CircleLocations { get; }
    }
}
