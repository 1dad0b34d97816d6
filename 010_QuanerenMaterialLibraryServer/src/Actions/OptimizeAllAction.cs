/*
 * Requests a full optimization pass, with a notification source that may be null and that is used
 * for cancellation.
 */
using Quaneren.Core;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class OptimizeAllAction : MaterialLibraryAction
    {
        #region Constructor

        public OptimizeAllAction(IProcessNotificationSource notificationSource)
        {
            NotificationSource = notificationSource;
        }

        #endregion

        #region Properties

        public IProcessNotificationSource NotificationSource { get; }

        /// <summary>
        /// This is false when NotificationSource is null; the == true turns the null-conditional
        /// result into false.
        /// </summary>
        public bool IsCancellationRequested => NotificationSource?.CancellationTokenSource.IsCancellationRequested == true;

        #endregion
    }
}
