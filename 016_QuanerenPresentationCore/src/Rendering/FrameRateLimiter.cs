using System;
using System.Diagnostics;
using System.Threading;

namespace Quaneren.Presentation.Core.Rendering
{
    // Provides mechanisms to control the frame rate of animation.
    public class FrameRateLimiter
    {
        private readonly int _ticks;
        private readonly Stopwatch _timer;

        // The time at which the current frame started.
        private long _startTime;

        // Counts the total number of frames created.
        private long _frameCounter;

        // Represents the time in milliseconds since the last FPS measurement.
        private long _frameTimeout;

        // Creates a new FrameRateLimiter with given desired FPS
        public FrameRateLimiter(int desiredFps)
        {
            // The frame budget in milliseconds is rounded up. For example, 60 fps gives 17 ms,
            // capping at about 58.8 fps. desiredFps must be positive.
            _ticks = (int)Math.Ceiling(1000d / desiredFps);
            _timer = Stopwatch.StartNew();
        }

        // Gets the frame rate (FPS) as measured by this class.
        public long FramesPerSecond { get; private set; }

        // Marks the start of a frame.
        public void Start()
        {
            _startTime = _timer.ElapsedMilliseconds;
        }

        // Marks the end of a frame.
        public void End()
        {
            var timeAfterwork = _timer.ElapsedMilliseconds;
            // This is the time left in the budget. It is zero or negative when the frame overran,
            // and then no sleep happens.
            var sleepTime = (int)(_startTime + _ticks - timeAfterwork);

            if (sleepTime > 0)
                Thread.Sleep(sleepTime);

            _frameCounter++;
            // Work time and sleep are both added, so the measurement window closes after 1000
            // ms of accumulated frame time.
            _frameTimeout += _timer.ElapsedMilliseconds - _startTime;

            if (_frameTimeout >= 1000)
            {
                // The value is published once per window and stays 0 until the first window
                // completes.
                FramesPerSecond = _frameCounter;
                _frameCounter = 0;
                _frameTimeout = 0;
            }
        }

        // Stops measuring FPS.
        public void Stop()
        {
            _timer.Stop();
        }
    }
}
