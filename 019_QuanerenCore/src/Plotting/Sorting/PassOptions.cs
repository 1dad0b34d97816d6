/*
 * Two choices for what happens when a pass completes: pause or continue.
 */
namespace Quaneren.Core.Plotting.Sorting
{
	public enum PassOptions
	{
		PauseOnComplete,
		ContinueOnComplete
	}
}
