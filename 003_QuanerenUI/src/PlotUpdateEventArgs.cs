using System;

namespace Quaneren.UI
{
    /// <summary>Reports the progress of a plot to the Document's PlotUpdate listeners.</summary>
    public class PlotUpdateEventArgs : EventArgs
    {
        public PlotUpdateEventArgs(PlotState state)
        {
            State = state;
        }

        public PlotState State { get; private set; }
    }
}
