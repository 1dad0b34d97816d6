/*
 * Measures the time of each frame pass with a stopwatch and publishes a frames-per-second figure
 * averaged over the last 100 passes. Each Start restarts the stopwatch and each Stop records its
 * time, then posts the property updates to the WPF dispatcher so bound views refresh on the UI
 * thread. With no running application, the figures are worked out but nothing is published.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Rendering
{
    using System.Reflection;

#pragma warning disable IDE1006
    [Obfuscation(Exclude = true)]
        public class StatisticTimer : ObservableObject
        {
            private const int FramePassCount = 100;
            /// <summary>
            /// The colons are escaped because TimeSpan custom formats treat them as literals only
            /// when escaped, giving minutes, seconds and milliseconds.
            /// </summary>
            public string FormattedSpan => _timer.Elapsed.ToString(TimeFormat);
            public string Ticks => _timer.ElapsedTicks.ToString();

            public string TickFrequency
            {
                get
                {
                    var frequency = Stopwatch.Frequency;
                    return frequency.ToString();
                }
            }

            private string _formattedFps;

            public string FormattedFps
            {
                get => _formattedFps;
                set => Set(() => FormattedFps, ref _formattedFps, value);
            }

            private readonly Stopwatch _timer = new Stopwatch();

            /// <summary>
            /// The capacity matches the window size, so the list never grows past 100 entries.
            /// </summary>
            private readonly List<double> _framePassTimes = new List<double>(FramePassCount);

            public static readonly string TimeFormat = @"mm\:ss\:fff";

            public StatisticTimer()
            {
            }

            public void Start()
            {
                _timer.Restart();
            }

            public void Stop()
            {
                // A second Stop without a new Start returns here, so one pass is never counted
                // twice.
                if (!_timer.IsRunning)
                {
                    return;
                }

                _timer.Stop();

                // Once the window is full the oldest time is dropped before the new one goes in,
                // keeping a rolling average.
                if (_framePassTimes.Count == FramePassCount)
                {
                    _framePassTimes.RemoveAt(0);
                }

                // ElapsedMilliseconds is whole milliseconds, so a pass under 1 ms is stored as 0.
                _framePassTimes.Add(_timer.ElapsedMilliseconds);

                // The average is in milliseconds, so the rate is 1000 divided by it: an average of
                // 20 ms gives "50.0". An average of 0 divides by zero and gives infinity.
                var formattedFps = (1d / (_framePassTimes.Average() / 1000)).ToString("F1");

                // ReSharper disable once ConvertClosureToMethodGroup
                Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    FormattedFps = formattedFps;
                    RaisePropertyChanged(() => FormattedSpan);
                    RaisePropertyChanged(() => Ticks);
                }));
        }
        }
    }
#pragma warning restore IDE1006
