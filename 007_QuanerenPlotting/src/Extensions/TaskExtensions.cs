/*
 * Fails a pending task completion source with a cancellation exception so that code awaiting it
 * stops; a null source is ignored.
 */
using System.Threading.Tasks;
using Quaneren.Plotting.Properties;

namespace Quaneren.Plotting.Extensions
{
    public static class TaskExtensions
    {
        public static void Cleanup<T>(this TaskCompletionSource<T> source)
        {
            source?.SetException(new TaskCanceledException(Resources.CleanupHasForcedEarlyTerminationException));
        }
    }
}
