namespace Quaneren.Plotting.Drivers
{
    /// <summary>
    /// Results of plotting
    /// </summary>
    public enum PlotResult
    {
        /// <summary> Plot commands have not been executed. </summary>
        Unexecuted,

        /// <summary> The plotter was not in the appropriate state to execute command. </summary>
        InvalidState,

        /// <summary> ExtraTech's I/O drivers could not initialize, or plot:ready was not sent. </summary>
        InternalError,

        /// <summary> A command was sent to the plotter, but an error response came back. </summary>
        PrinterError,

        /// <summary> No patterns are queued. </summary>
        NoPatterns,

        /// <summary> Plot job timed out. </summary>
        Timeout,

        /// <summary> The plotter was faulted. </summary>
        Faulted,

        /// <summary> The plotter detected an out-of-bounds condition. </summary>
        OutOfBounds,

        /// <summary> The plotter rejected the plot job due to an out-of-bounds condition. </summary>
        JobOutOfBounds,

        /// <summary> The plotter finished successfully, with the end frame sender. </summary>
        EndFrame,

        /// <summary> The plotter finished successfully. </summary>
        Completed,

        /// <summary> The plotter was aborted by the user. </summary>
        Cancel
    }
}
