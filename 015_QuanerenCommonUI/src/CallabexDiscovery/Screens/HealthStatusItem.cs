/*
 * Holds one named health status line and chooses a 16 by 16 warning or checkmark icon depending on
 * whether the line is unhealthy. It passes itself as the service provider for the image lookup,
 * and GetService answers null for every type.
 */
using System;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core.MarkupExtensions;

namespace Quaneren.Common.UI.CallabexDiscovery.Screens
{
    public class HealthStatusItem : ObservableObject, IServiceProvider
    {
        public HealthStatusItem(string statusName, bool unhealthy)
        {
            StatusName = statusName;
            Unhealthy = unhealthy;
        }

        public string StatusName { get; }

        public bool Unhealthy { get; }

        public ImageSource StatusIcon => BindImageExtension.Get(Unhealthy ? "Warning" : "Checkmark", 16, 16, this) as ImageSource;

        public object GetService(Type serviceType)
        {
            return null;
        }
    }
}
