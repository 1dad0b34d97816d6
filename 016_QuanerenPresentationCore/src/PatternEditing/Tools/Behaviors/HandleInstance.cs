/*
 * Holds the geometry handles found under the pointer, with the first one serving as the active
 * handle, plus a one-shot timer that gates mutation. Each SetHandles call with a non-empty list
 * restarts the timer for the mutation interval. CanMutate is true only after the timer has run
 * out, so a drag must wait that long after handles are picked. Setting CanMutate to false throws
 * the timer away, which blocks mutation until handles are set again.
 */
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    public class HandleInstance
    {
        public ReadOnlyCollection<GeometryHandle> Handles { get; private set; }
        /// <summary>
        /// Interval in milliseconds, as System.Timers.Timer takes it.
        /// </summary>
        private readonly double _mutationInterval;
        private System.Timers.Timer _timer;

        public HandleInstance(double mutationInterval)
        {
            _mutationInterval = mutationInterval;
        }

        public void ClearHandles()
        {
            Handles = null;
        }

        /// <summary>
        /// Removes only the handles of type T and keeps the rest in order. The timer is left as it
        /// is.
        /// </summary>
        public void ClearHandles<T>() where T : GeometryHandle
        {
            var list = Handles.ToList();
            foreach (var h in Handles.OfType<T>())
            {
                list.Remove(h);
            }
            Handles = list.AsReadOnly();
        }

        private void ClearTimer()
        {
            if (_timer == null)
            {
                return;
            }
            _timer.Stop();
            _timer = null;
        }

        private void UpdateStickyTimer()
        {
            if (Handles == null || Handles.Count == 0)
            {
                ClearTimer();
            }
            else if (_timer != null && _timer.Enabled)
            {
                // A running timer is restarted, so the wait counts from the latest SetHandles
                // call.
                _timer.Stop(); _timer.Start();
            }
            else
            {
                // With AutoReset false the timer fires once and then reports Enabled as false,
                // which CanMutate reads as the wait having passed.
                _timer = new System.Timers.Timer(_mutationInterval) { AutoReset = false, Enabled = true };
            }
        }

        public void SetHandles(IEnumerable<GeometryHandle> handles)
        {
            Handles = handles.ToList().AsReadOnly();
            UpdateStickyTimer();
        }

        public GeometryHandle Handle
        {
            get { return Handles?.FirstOrDefault(); }
        }

        public bool CanMutate
        {
            // Snapping handles are never mutable. Neither is any handle while no timer exists or
            // while the timer is still running.
            get { return Handle != null && SnappingHandle.IsNot(Handle) && (_timer != null && !_timer.Enabled); }
            set
            {
                if (value || _timer == null)
                {
                    return;
                }
                ClearTimer();
            }
        }
    }
}
