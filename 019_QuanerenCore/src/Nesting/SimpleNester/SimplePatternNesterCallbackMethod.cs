/*
 * Generic callback that receives one SimpleNesterResult<T>.
 */
namespace Quaneren.Core.Nesting.SimpleNester
{
    public delegate void SimplePatternNesterCallbackMethod<T>(SimpleNesterResult<T> result);
}
