/*
 * Holds the visual builder and text entity that the text center handle's callbacks need. A null
 * for either throws ArgumentNullException, and both are read-only after construction.
 */
using System;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    public class TextGeometryPointMutationSource : GeometryPointMutationSource
    {
        public TextGeometryPointMutationSource(EntityVisualBuilder visualBuilder, TextEntity entity)
            : base()
        {
            VisualBuilder = visualBuilder ?? throw new ArgumentNullException("visualBuilder");
            Entity = entity ?? throw new ArgumentNullException("entity");
        }

        public EntityVisualBuilder VisualBuilder { get; }

        public TextEntity Entity { get; }
    }
}
