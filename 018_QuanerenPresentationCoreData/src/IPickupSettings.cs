/*
 * Pickup window preferences: automatic display and zooming to the current item.
 */
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Data
{
    public interface IPickupSettings : ISettingsBase
    {
        bool ShowWindowAutomatically { get; set; }

        bool IsZoomingToCurrent { get; set; }
    }
}
