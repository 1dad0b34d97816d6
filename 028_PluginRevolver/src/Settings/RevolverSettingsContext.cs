using System.Windows.Media;
using Quaneren.Core;

namespace Plugin.Revolver.Settings
{
    /// <summary>
    /// View model of the settings tool window: the gore count, the wireframe-only switch and the
    /// two colours, written straight through to the settings, whose change events redraw the
    /// editor.
    /// </summary>
    public class RevolverSettingsContext : ObservableObject
    {
        public RevolverSettingsContext(RevolverSettings settings)
        {
            Settings = settings;
        }

        public RevolverSettings Settings { get; }

        public int GoreCount
        {
            get => Settings.GoreCount;
            set
            {
                Settings.GoreCount = value;
                RaisePropertyChanged(() => GoreCount);
            }
        }

        public bool ShowWireFrameOnly
        {
            get => Settings.ShowWireFrameOnly;
            set
            {
                Settings.ShowWireFrameOnly = value;
                RaisePropertyChanged(() => ShowWireFrameOnly);
            }
        }

        public Color WireframeColor
        {
            get => Settings.WireframeColor;
            set
            {
                Settings.WireframeColor = value;
                RaisePropertyChanged(() => WireframeColor);
            }
        }

        public Color SurfaceColor
        {
            get => Settings.SurfaceColor;
            set
            {
                Settings.SurfaceColor = value;
                RaisePropertyChanged(() => SurfaceColor);
            }
        }
    }
}
