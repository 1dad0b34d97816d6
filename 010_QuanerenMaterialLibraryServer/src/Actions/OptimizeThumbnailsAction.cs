/*
 * Requests thumbnail optimization and stores the notification source unchecked; it is built
 * through the parameterless base constructor, with no client or rights.
 */
using Quaneren.Core;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class OptimizeThumbnailsAction : MaterialLibraryAction
    {
        #region Constructor

        public OptimizeThumbnailsAction(IProcessNotificationSource notificationSource)
        {
            NotificationSource = notificationSource;
        }

        #endregion

        #region Properties

        public IProcessNotificationSource NotificationSource { get; }
        #endregion
    }
}
