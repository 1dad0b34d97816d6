namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// A mechanism to prevent multiple frame rendering requests from quashing the rendering
    /// queue in a synchronized manner.
    ///
    /// Why use this instead of locks and jobs?
    ///
    /// In our context, we never really care how many times a frame is rendered, rather
    /// that we don't render 0 times when required and that we use no more than the bare minimum
    /// amount of resources to meet the rendering needs.
    ///
    /// This lets us avoid the complexity of preventing multiple render requests from
    /// overlapping by simply allowing them to happen based on a simple config lever.
    ///
    /// </summary>
    public class FrameRenderingValve
    {
        /// <summary>
        /// Counts Open calls not yet consumed by Close.
        /// </summary>
        private int _flow = 0;
        private bool _shutoff;
        private bool _holdOpen;

        public void Open()
        {
            _flow++;
        }

        public void Close()
        {
            // Close keeps one pending request when several arrived, so a request made during a
            // render still triggers one more. For example, a count of 3 becomes 1, then 0.
            _flow = _flow > 1 ? 1 : 0;
        }

        public bool Shutoff
        {
            get { return _shutoff; }
            set
            {
                if (value)
                {
                    // Shutting off discards pending requests. Clearing Shutoff does not restore
                    // them.
                    _flow = 0;
                }

                _shutoff = value;
            }
        }

        public bool HoldOpen
        {
            get { return _holdOpen; }
            set { _holdOpen = value; }
        }

        public bool IsFlowing
        {
            // Shutoff overrides everything. HoldOpen keeps the valve flowing even with no pending
            // requests.
            get { return _flow > 0 && !_shutoff || _holdOpen && !_shutoff; }
        }
    }
}
