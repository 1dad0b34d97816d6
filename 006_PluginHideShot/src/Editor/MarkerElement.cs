using System.ComponentModel;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Imaging;

namespace Plugin.HideShot.Editor
{
    /// <summary>
    /// An element that represents a hide/show marker.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Implementation Note: While I considered breaking out the property associated with the
    /// <see cref="IsHideMarker"/> item into its own set of elements (i.e. HideMarker and ShowMarker) that would have
    /// simplified the code quite a lot, I chose to heed the "<see href="https://en.wikipedia.org/wiki/Rule_of_three_(computer_programming)">Rule of Three</see>..."; so this element type
    /// may actually address a whole category of marker types in the future, hence the <see cref="IsHideMarker"/>
    /// property.
    /// </para>
    /// </remarks>
    public sealed class MarkerElement : Element
    {
        /// <summary>
        /// Constructs a new <see cref="MarkerElement"/>.
        /// </summary>
        /// <param name="location">The location of the marker.</param>
        /// <param name="isHideMarker">True if this is a "hide" marker; otherwise, it's a "show" marker.</param>
        public MarkerElement(Point2d location, bool isHideMarker) : base(location)
        {
            // The flag is fixed at construction; moving a marker through With keeps it, so a
            // marker never changes between hide and show.
            IsHideMarker = isHideMarker;
        }

        /// <summary>
        /// Gets whether or not this marker instructs a lane to "hide" an area of the image.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If this value is false, the marker is a "show" marker which instructs a lane to show an area of the
        /// image.  Because this is a boolean value, not a flag, this property is <em>always</em> true or false,
        /// but never something else.
        /// </para>
        /// </remarks>
        public bool IsHideMarker { get; }

        /// <inheritdoc />
        public override Element With(Point2d location)
        {
            // Elements are immutable, so a move builds a new marker at the new location and
            // carries the hide/show kind across unchanged.
            return new MarkerElement(location, IsHideMarker);
        }
    }
}
