/*
 * Requests an integrity optimization and holds the given notification source unchecked; the
 * parameterless base constructor is used, so no client or rights are passed.
 */
using Quaneren.Core;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class OptimizeIntegrityAction : MaterialLibraryAction
    {
        #region Constructor

        public OptimizeIntegrityAction(IProcessNotificationSource notificationSource)
        {
            NotificationSource = notificationSource;
        }

        #endregion

        #region Properties

        public IProcessNotificationSource NotificationSource { get; }
        #endregion
    }
}
