using Quaneren.Core.Geometry;
using Quaneren.Presentation.Imaging;

namespace Quaneren.PrintedGraphics.Editor.Elements
{
    /// <summary>
    /// An in-canvas representation of a separator.
    /// </summary>
    public sealed class Separator : Element
    {
        /// <summary>
        /// Instantiates a new <see cref="Separator"/> object.
        /// </summary>
        /// <param name="location">The value for the <see cref="Element.Location"/> property.</param>
        /// <param name="isVertical">The value for the <see cref="IsVertical"/> property.</param>
        public Separator(Point2d location, bool isVertical) : base(location)
        {
            IsVertical = isVertical;
        }

        /// <summary>
        /// Gets whether the separator is vertical.
        /// </summary>
        public bool IsVertical { get; }

        /// <inheritdoc />
        public override Element With(Point2d location)
        {
            return new Separator(location, IsVertical);
        }
    }
}
