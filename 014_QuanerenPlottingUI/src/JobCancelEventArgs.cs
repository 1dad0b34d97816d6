/*
 * Reports how a job stopped: cancelled whenever the completed state was not reached, and failed
 * only if the job had also started, so a job stopped before starting counts as cancelled but not
 * failed.
 */
using System;

namespace Quaneren.Plotting.UI
{
	public class JobCancelEventArgs : EventArgs
	{
		public JobCancelEventArgs(bool didJobStart, bool isJobCompletedStateReached)
		{
			this.DidJobStart = didJobStart;
			this.IsJobCompletedStateReached = isJobCompletedStateReached;
		}

		public bool DidJobStart { get; }
		public bool IsJobCompletedStateReached { get; }
		public bool IsJobCancelled => !IsJobCompletedStateReached;
		public bool IsJobFailed => DidJobStart && !IsJobCompletedStateReached;
	}
}
