/*
 * Requests optimization of material groups and keeps the given notification source as passed; no
 * client or rights reach the parameterless base constructor.
 */
using Quaneren.Core;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class OptimizeMaterialGroupsAction : MaterialLibraryAction
    {
        #region Constructor

        public OptimizeMaterialGroupsAction(IProcessNotificationSource notificationSource)
        {
            NotificationSource = notificationSource;
        }

        #endregion

        #region Properties

        public IProcessNotificationSource NotificationSource { get; }
        #endregion
    }
}
