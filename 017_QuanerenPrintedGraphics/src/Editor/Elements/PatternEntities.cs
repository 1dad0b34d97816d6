using Quaneren.Core.Geometry;
using Quaneren.Presentation.Imaging;
using Quaneren.Vision.ImageProcessing;
using System;

namespace Quaneren.PrintedGraphics.Editor.Elements
{
    /// <summary>
    /// An in-canvas representation of the pattern entities.
    /// </summary>
    public sealed class PatternEntities : Element
    {
        /// <summary>
        /// Instantiates a new <see cref="PatternEntities"/> object.
        /// </summary>
        /// <param name="entities">The value for the <see cref="Entities"/> property.</param>
        public PatternEntities(TransformedEntityCollection entities) : base(Point2d.Zero)
        {
            // This element sits at the origin because its entities carry their own transformed
            // positions.
            Entities = entities;
        }

        /// <summary>
        /// Gets the pattern entities.
        /// </summary>
        public TransformedEntityCollection Entities { get; }

        /// <inheritdoc />
        public override Element With(Point2d location)
        {
            // The entities come from matching, not from user placement, so moving them throws.
            // They must be rebuilt after the markers change.
            throw new InvalidOperationException("Entities cannot be moved, they must be regenerated.");
        }
    }
}
