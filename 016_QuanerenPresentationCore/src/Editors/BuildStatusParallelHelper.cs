/*
 * Decides, from calls that may come from many threads, when a long build should start showing
 * progress. Until the timeout has passed since construction, each call only counts one generated
 * visual. The first call after the timeout starts the tracker with the work still remaining, and
 * every later call reports one step. Callers create one helper per build and call
 * CheckOrUpdateStatus once per visual.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Quaneren.Presentation.Core.Editors
{
    public class BuildStatusParallelHelper
    {
        private readonly BuildStatusTracker _tracker;
        private readonly int _totalVisualCount;
        private readonly long _millisecondTimeout;
        private readonly string _message;
        private readonly Stopwatch _timer;
        private readonly object _timerLock = new object();

        private bool _isShowingBuildStatus;
        private int _generatedCount;

        public BuildStatusParallelHelper(BuildStatusTracker tracker, int totalVisualCount, long millisecondTimeout, string message)
        {
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
            _totalVisualCount = totalVisualCount;
            _millisecondTimeout = millisecondTimeout;
            _message = message;
            _timer = Stopwatch.StartNew();
        }

        public void CheckOrUpdateStatus()
        {
            // Once the flag is set, calls skip the lock. Inside the lock the flag is checked
            // again, because another thread may have started the tracker between the first check
            // and taking the lock.
            if (_isShowingBuildStatus)
            {
                _tracker.Report();
            }
            else
            {
                Interlocked.Increment(ref _generatedCount);
                lock (_timerLock)
                {
                    if (_isShowingBuildStatus)
                    {
                        _tracker.Report();
                    }
                    else if (_timer.ElapsedMilliseconds > _millisecondTimeout)
                    {
                        _timer.Stop();
                        // Example: with 500 visuals and 120 already generated when the timeout
                        // passes, the count is 380. Max keeps the count at least 1, so Begin,
                        // which ignores counts of zero or less, still starts.
                        _tracker.Begin(_message, Math.Max(_totalVisualCount - _generatedCount, 1));
                        _isShowingBuildStatus = true;
                    }
                }
            }
        }
    }
}
