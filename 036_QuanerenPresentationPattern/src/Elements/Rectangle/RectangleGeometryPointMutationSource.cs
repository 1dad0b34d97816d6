using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    #region Classes

    /// <summary>
    /// Fixed ranks for the rectangle's Center, A and B points, with Center lowest at 0. They are
    /// plain readonly ints.
    /// </summary>
    public static class RectangleGeometryPointPriority
    {
        public static readonly int Center = 0;
        public static readonly int A = 1;
        public static readonly int B = 2;
    }

    /// <summary>
    /// Pairs the builder with the rectangle it serves, rejecting null for either.
    /// </summary>
    public class RectangleGeometryPointMutationSource : GeometryPointMutationSource
    {
        #region Constructors

        public RectangleGeometryPointMutationSource(EntityVisualBuilder visualBuilder, RectangleEntity entity)
        {
            VisualBuilder = visualBuilder ?? throw new System.ArgumentNullException(nameof(visualBuilder));
            Entity = entity ?? throw new System.ArgumentNullException(nameof(entity));
        }
        #endregion Constructors

        #region Properties

        public EntityVisualBuilder VisualBuilder { get; }

        public RectangleEntity Entity { get; }

        #endregion Properties
    }

    #endregion Classes
}
