/*
 * Tracks the element being dragged and holds back mutation until a delay has passed after the
 * element was set. Setting Visual starts or restarts a one-shot System.Timers.Timer with the given
 * interval. CanMutate turns true only after that timer elapses. Setting Visual to null, or
 * CanMutate to false, drops the timer.
 */
using System.Timers;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;

public class VisualInstance
{
    /// <summary>
    /// Passed to System.Timers.Timer, so it is in milliseconds.
    /// </summary>
    private readonly double _mutationInterval;
    private Timer _timer;
    private EntityVisual? _visual;

    public VisualInstance(double mutationInterval)
    {
        _mutationInterval = mutationInterval;
    }

    private void ClearTimer()
    {
        if (_timer == null)
        {
            return;
        }

        _timer.Stop();
        _timer = null!;
    }

    private void UpdateStickyTimer()
    {
        if (_visual == null)
        {
            ClearTimer();
            return;
        }

        // Setting Visual again while the timer runs restarts the countdown. For example, with 200
        // set at 0 ms and again at 150 ms, the timer elapses at 350 ms.
        if (_timer is { Enabled: true })
        {
            _timer.Stop();
            _timer.Start();
            return;
        }

        // AutoReset false makes the timer fire once, after which Enabled is false. A timer that
        // has already elapsed is replaced by a fresh one.
        _timer = new Timer(_mutationInterval)
        {
            AutoReset = false,
            Enabled = true
        };
    }

    public EntityVisual? Visual
    {
        get => _visual;
        set
        {
            _visual = value;
            UpdateStickyTimer();
        }
    }

    public bool CanMutate
    {
        // false while the timer is running and when there is no timer. true only after the timer
        // has elapsed.
        get => _visual != null && _timer is { Enabled: false };

        set
        {
            // Setting true has no effect. Setting false drops the timer, so CanMutate stays false
            // until Visual is set again.
            if (value || _timer == null)
            {
                return;
            }

            ClearTimer();
        }
    }
}
