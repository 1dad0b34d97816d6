using System;

namespace Quaneren.Core
{
	public class ProcessMonitorEventArgs : EventArgs
	{
		/// <summary>
		/// Carries the id of the process that an event refers to.
		/// </summary>
		public ProcessMonitorEventArgs(int processId)
		{
			ProcessId = processId;
		}

		/// <summary>
		/// Gets the process id that satisfies the criteria.
		/// </summary>
		public int ProcessId { get; }
	}
}
