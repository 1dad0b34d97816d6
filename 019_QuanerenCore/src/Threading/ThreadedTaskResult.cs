/*
 * Three outcomes of a threaded task: success, failure or cancellation.
 */
namespace Quaneren.Core.Threading
{
	public enum ThreadedTaskResult
	{
		Success,
		Failure,
		Cancelled
	}
}
