/*
 * Holds a notification source for a material-library action; the base is built with its
 * parameterless constructor, so no client API or right is passed.
 */
using System;
using Quaneren.Core;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class OptimizeMaterialColorsAction : MaterialLibraryAction
    {
        public OptimizeMaterialColorsAction(IProcessNotificationSource notificationSource)
        {
            // A null source is rejected here, so NotificationSource is never null.
            NotificationSource = notificationSource ?? throw new ArgumentNullException(nameof(notificationSource));
        }

        public IProcessNotificationSource NotificationSource { get; }
    }
}
