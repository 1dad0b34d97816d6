/*
 * Names the kinds of event recorded on a plot timeline; None is zero, so an unset value reads
 * None.
 */
using Quaneren.Plotting.Properties;

namespace Quaneren.Plotting.Info
{
    public enum PlotTimelineEventType
    {
        None,

        Start,

        Pause,

        Resume,

        ControllerError,

        PlotterFault,

        OutOfBounds,

        Cancel,

        Exception,

        InvalidOperationException,

        Disconnect,

        JobCompleted,

        End
    }
}
