/*
 * Extends IProjectorSettings with writable options for picture taking and with WPF
 * System.Windows.Media colors.
 */
using System.Windows.Media;

namespace Quaneren.Core.CallabexDiscovery
{

    public interface IVisionProjectorSettings : IProjectorSettings
    {
        bool TurnOnProjectorWhenTakingPicture { get; set; }

        Color FillColor { get; set; }

        Color HideProjectionColor { get; set; }

        Color HideBorderProjectionColor { get; set; }
    }
}
