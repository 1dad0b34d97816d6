/*
 * Pairs a 2D transform with its result type, stored as given without checks.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.Data
{
    public class TransformContainer
    {
        public TransformContainer(ITransform2d transform, TransformResultType type)
        {
            Transform = transform;
            Result = type;
        }
        
        public ITransform2d Transform { get; }

        public TransformResultType Result { get; }
    }
}
