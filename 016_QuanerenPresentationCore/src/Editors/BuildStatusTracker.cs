/*
 * Holds the progress state of a build, namely the total count, the steps done and a message, and
 * raises Started, StatusChanged and Ended. Begin and End run their updates through the dispatcher
 * when one was given, or inline when it was not. Report adds one step, and moves onto the
 * dispatcher thread when it is called from another thread. A run is active while Count is above
 * zero, so Report does nothing before Begin or after End.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace Quaneren.Presentation.Core.Editors
{
    public class BuildStatusTracker
    {
        private readonly Dispatcher _dispatcher;

        public BuildStatusTracker(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// With no dispatcher the action runs on the calling thread. Otherwise Invoke blocks until
        /// the dispatcher thread has run it.
        /// </summary>
        private void Run(Action action)
        {
            if (_dispatcher == null)
                action();
            else
                _dispatcher.Invoke(action);
        }

        public int Count { get; private set; }
        public int Counter { get; private set; }
        /// <summary>
        /// Count is floored at 1 to avoid dividing by zero, and the result is capped at 100: 3 of 4
        /// gives 75, and 6 of 4 gives 100.
        /// </summary>
        public double Percentage => Math.Min((double)Counter / Math.Max(Count, 1) * 100, 100);
        public string Message { get; private set; }

        public bool IsRunning => Count > 0;

        public event EventHandler Started;

        public event EventHandler Ended;

        public event EventHandler StatusChanged;

        /// <summary>
        /// This is false when no dispatcher is set, so Report then updates inline.
        /// </summary>
        public bool IsOnWorkerThread => _dispatcher != null && _dispatcher.Thread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId;

        public void Begin(string message, int count)
        {
            // A count of zero or less leaves the tracker idle and raises no events.
            if (count <= 0)
                return;

            Run(new Action(() =>
                {
                    Count = count;
                    Counter = 0;
                    Message = message;
                    // Count is already set here, so Report raises StatusChanged and Counter starts
                    // the run at 1, not 0.
                    Report();
                    Started?.Invoke(this, EventArgs.Empty);
                }));
        }

        public void End()
        {
            if (Count == 0)
                return;

            Run(new Action(() =>
                {
                    Count = 0;
                    Counter = 0;
                    Message = "";
                    // Count is already zero at this point, so this Report returns without raising
                    // StatusChanged.
                    Report();
                    Ended?.Invoke(this, EventArgs.Empty);
                }));
        }

        public void Report()
        {
            if (Count == 0)
                return;

            if (IsOnWorkerThread)
            {
                _dispatcher.Invoke(new Action(() =>
                {
                    Counter++;
                    StatusChanged?.Invoke(this, EventArgs.Empty);
                }));
            }
            else
            {
                Counter++;
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }

        }
    }
}
