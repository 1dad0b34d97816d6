/*
 * Holds the visual builder and font entity that a font drag handle works from, set once in the
 * constructor, which throws ArgumentNullException when either is null.
 */
using System;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern.Elements.Font
{
    public class FontGeometryPointMutationSource : GeometryPointMutationSource
    {
        public FontGeometryPointMutationSource(EntityVisualBuilder visualBuilder, FontEntity entity)
        {
            VisualBuilder = visualBuilder ?? throw new ArgumentNullException(nameof(visualBuilder));
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
        }
        public EntityVisualBuilder VisualBuilder { get; }
        public FontEntity Entity { get; }
    }
}
