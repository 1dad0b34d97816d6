/*
 * Empty abstract base type whose only member is a protected constructor.
 */
namespace Quaneren.Presentation.Pattern
{
    public abstract class GeometryPointMutationSource
    {
        protected GeometryPointMutationSource()
        {
        }
    }
}
