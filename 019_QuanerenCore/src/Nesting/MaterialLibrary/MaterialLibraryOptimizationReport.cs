/*
 * Shared base for optimization reports. It tracks cancellation through an optional notification
 * source and records whether the run finished without being cancelled.
 */
namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public abstract class MaterialLibraryOptimizationReport
    {
        protected MaterialLibraryOptimizationReport(IProcessNotificationSource notificationSource)
        {
            NotificationSource = notificationSource;
        }


        public IProcessNotificationSource NotificationSource { get; }

        /// <summary>
        /// With no notification source, cancellation is never reported.
        /// </summary>
        public bool IsCancellationRequested => NotificationSource != null && NotificationSource.CancellationTokenSource.IsCancellationRequested;

        public bool IsCompleted { get; private set; }


        /// <summary>
        /// Reads the cancellation state only at the moment of the call, so a cancellation requested
        /// before Complete leaves IsCompleted false.
        /// </summary>
        public void Complete()
        {
            IsCompleted = !IsCancellationRequested;
        }
    }
}
