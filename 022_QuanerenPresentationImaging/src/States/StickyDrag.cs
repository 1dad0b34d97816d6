using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Imaging.States
{
    /// <summary>
    /// Represents the state of being sticky while dragging.
    /// </summary>
    public class StickyDrag : State
    {
        #region Constructor(s)
        /// <summary>
        /// A one-shot timer; its Enabled flag turns false once the interval has elapsed.
        /// </summary>
        private readonly System.Timers.Timer _timer;
        /// <summary>
        /// Constructs a new <see cref="StickyDrag" />.
        /// </summary>
        /// <param name="interval">Time in ms for how long the sticky drag should remain sticky.</param>
        public StickyDrag(double interval)
        {
            // Starts counting right away; AutoReset false makes it fire once and then stay
            // disabled.
            _timer = new System.Timers.Timer(interval) { AutoReset = false, Enabled = true };
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns whether the sticky interval has elapsed.
        /// </summary>
        public bool HasIntervalElapsed => !_timer.Enabled;

        /// <summary>
        /// Must be called when leaving this state, or the timer is never released.
        /// </summary>
        public override void Cleanup()
        {
            _timer.Stop();
            _timer.Close();
        }
        #endregion
    }
}
