namespace Quaneren.Plotting.Drivers
{
    /// <summary>
    /// Results of attempt to initialize.
    /// </summary>
    public enum InitializationResult
    {
        /// <summary> Logic Error </summary>
        LogicError = 0,

        /// <summary> Invalid State </summary>
        InvalidState,

        /// <summary> Internal Error </summary>
        InternalError,

        /// <summary> Connection Failure </summary>
        ConnectionFailure,

        /// <summary> Timeout </summary>
        Timeout,

        /// <summary> Ready </summary>
        Ready,

        /// <summary> Already Online </summary>
        AlreadyOnline,

        /// <summary> Faulted </summary>
        Faulted
    }
}
