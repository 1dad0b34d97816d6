namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Defines a handler for an application that forcefully close.
    /// </summary>
    public interface IForceClosingApplication
    {
        /// <summary>
        /// Gets or sets whether the application is currently shutting down.
        /// </summary>
        bool IsShuttingDown { get; set; }
    }
}
