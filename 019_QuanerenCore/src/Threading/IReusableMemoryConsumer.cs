/*
 * Flags whether a reusable buffer is wanted, and fetches one given an allocator.
 */
namespace Quaneren.Core.Threading
{
    public interface IReusableMemoryConsumer
    {
        bool EnableReusableMemoryBuffer { get; }
        object GetReusableMemoryBuffer(System.Func<object> allocator);
    }
}
