/*
 * Supplies the current transform container on request.
 */
namespace Quaneren.Presentation.Core.Data
{
    public interface ITransformSource
    {
        TransformContainer GetTransform();
    }
}
