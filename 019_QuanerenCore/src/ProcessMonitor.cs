/*
 * Polls a shared list of process ids on a long-running background task. It raises ProcessAlive for
 * each id that still resolves to a process and ProcessEnded once for each that does not, removing
 * that id. Callers fill Processes, then Start launches the loop and Stop cancels it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quaneren.Core
{
	public class ProcessMonitor
	{
		CancellationTokenSource _cts;
		Task _task;
		readonly int _sleepDuration;

		const int SleepDurationDefault = 10000;

		public ConcurrentList<int> Processes { get; } = new ConcurrentList<int>();

		public ProcessMonitor(int sleepDuration = SleepDurationDefault)
		{
			_sleepDuration = sleepDuration;
		}

		public event EventHandler<ProcessMonitorEventArgs> ProcessAlive;

		public event EventHandler<ProcessMonitorEventArgs> ProcessEnded;

		/// <summary>
		/// Iterates a snapshot so ids can change concurrently; any exception from GetProcessById
		/// counts as ended, and Remove's result keeps ProcessEnded to one call per id.
		/// </summary>
		void MonitorTask(object state)
		{
			var ct = (CancellationToken)state;

			while (!ct.IsCancellationRequested)
			{
				if (Processes.Any())
				{
					var toRemove = Processes.ToList();
					foreach (int id in toRemove)
					{
						try
						{
							Process.GetProcessById(id);
							ProcessAlive?.Invoke(this, new ProcessMonitorEventArgs(id));
						}
						catch (Exception)
						{
							if (Processes.Remove(id))
							{
								ProcessEnded?.Invoke(this, new ProcessMonitorEventArgs(id));
							}
						}

						if (ct.IsCancellationRequested)
						{
							break;
						}
					}
				}

				// Cancellation is seen only after the sleep, so the loop may run up to
				// _sleepDuration milliseconds (10 s by default) after Stop.
				Thread.Sleep(_sleepDuration);
			}
		}

		/// <summary>
		/// Starts monitoring the processes.
		/// </summary>
		public void Start()
		{
			// A Start while a task exists is ignored.
			if (_task != null)
				return;
			_cts = new CancellationTokenSource();
			_task = Task.Factory.StartNew(MonitorTask, _cts.Token, _cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current);
		}

		/// <summary>
		/// Stops monitoring the processes
		/// </summary>
		public void Stop()
		{
			_cts.Cancel();
			_task = null;
		}
	}
}
