using Quaneren.Core.Geometry;
using Quaneren.Presentation.Imaging;
using System;

namespace Quaneren.PrintedGraphics.Editor.Elements
{
    /// <summary>
    /// Visualizes the physical nest in Create Program.
    /// </summary>
    public sealed class NestOutline : Element
    {
        /// <summary>
        /// Instantiates a new <see cref="NestOutline"/> object.
        /// </summary>
        /// <param name="location">The value for the <see cref="Element.Location"/> property.</param>
        /// <param name="width">The value for the <see cref="Width"/> property.</param>
        /// <param name="length">The value for the <see cref="Length"/> property.</param>
        public NestOutline(Point2d location, double width, double length) : base(location)
        {
            // Width and length are stored as given, with no check for a negative or zero size.
            Width = width;
            Length = length;
        }

        /// <summary>
        /// Gets the width of the nest.
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// Gets the length of the nest.
        /// </summary>
        public double Length { get; }

        /// <inheritdoc />
        public override Element With(Point2d location)
        {
            // The outline is fixed to the table origin, so any attempt to move it is a programming
            // error and throws rather than returning an unchanged copy.
            throw new InvalidOperationException("The nest cannot be moved, it is always relative to the table origin.");
        }
    }
}
