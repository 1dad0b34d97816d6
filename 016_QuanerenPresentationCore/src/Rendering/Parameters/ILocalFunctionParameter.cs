/*
 * A parameter object that does its work through a single Invoke call.
 */
namespace Quaneren.Presentation.Core.Rendering.Parameters
{
    public interface ILocalFunctionParameter
    {
        void Invoke();
    }
}
