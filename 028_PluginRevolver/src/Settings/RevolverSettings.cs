/*
 * Holds the revolver plugin's user settings: main window location, size and maximized state,
 * wireframe-only mode, gore count, and the wireframe and surface colours. Each of these pairs a
 * static default with an AtomicElement descriptor. The descriptor names the backing field, the
 * version-1 XML name from RevolverSettingsXml.Constants, and a read and write routine for the
 * value's type. Every setter goes through the base class's Set. Four setters also raise a
 * dedicated event on every assignment, unchanged values included. Tooltip delay and unit labels
 * are not stored in this way; they come from ApplyDialogSettings and from SettingsSource.
 */
using System;
using System.Windows;
using Quaneren.Common.UI.Plugins;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

namespace Plugin.Revolver.Settings
{
    public sealed class RevolverSettings : SettingsBase, Quaneren.Common.UI.ISettingsBase
    {
        #region Public Members
        /// <summary>
        /// A location that has never been set stays at positive infinity in both coordinates, which
        /// no finite screen position can equal.
        /// </summary>
        public static readonly Point        MainWindowLocationDefault           = new Point(Double.PositiveInfinity, Double.PositiveInfinity);
        /// <summary>
        /// The first argument matches the backing field declared below. Version 1 reads the value
        /// as a point and writes it unchanged.
        /// </summary>
        public static readonly AtomicElement<Point> MainWindowLocationElement           = new AtomicElement<Point>("_mainWindowLocation", () => MainWindowLocationDefault,
                                                                                            new AtomicVersion<Point>(1, RevolverSettingsXml.Constants.V0001.MainWindowLocation, AtomicReader.ReadAsPoint, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// The MainWindowSize getter also falls back to this 1680 by 1050 size when a stored size
        /// is too small.
        /// </summary>
        public static readonly Size         MainWindowSizeDefault               = new Size(1680, 1050);
        public static readonly AtomicElement<Size>  MainWindowSizeElement               = new AtomicElement<Size>("_mainWindowSize", () => MainWindowSizeDefault,
                                                                                            new AtomicVersion<Size>(1, RevolverSettingsXml.Constants.V0001.MainWindowSize, AtomicReader.ReadAsSize, AtomicBuilder.BuildAsIs));

        public static readonly bool         MainWindowMaximizedDefault          = false;
        public static readonly AtomicElement<bool>  MainWindowMaximizedElement          = new AtomicElement<bool>("_mainWindowMaximized", () => MainWindowMaximizedDefault,
                                                                                            new AtomicVersion<bool>(1, RevolverSettingsXml.Constants.V0001.MainWindowMaximized, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        public static readonly bool         ShowWireFrameOnlyDefault            = false;
        public static readonly AtomicElement<bool>  ShowWireFrameOnlyElement            = new AtomicElement<bool>("_showWireFrameOnly", () => ShowWireFrameOnlyDefault,
                                                                                            new AtomicVersion<bool>(1, RevolverSettingsXml.Constants.V0001.ShowWireFrameOnly, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// The default of 15 lies inside the 3 to 100 range that the GoreCount setter enforces.
        /// </summary>
        public static readonly int          GoreCountDefault                    = 15;
        public static readonly AtomicElement<int>   GoreCountElement                    = new AtomicElement<int>("_goreCount", () => GoreCountDefault,
                                                                                            new AtomicVersion<int>(1, RevolverSettingsXml.Constants.V0001.GoreCount, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

        public static readonly HSLColor     WireframeColorDefault               = HSLColor.Red;
        public static readonly AtomicElement<HSLColor>  WireframeColorElement               = new AtomicElement<HSLColor>("_wireframeColor", WireframeColorDefault,
                                                                                            new AtomicVersion<HSLColor>(1, RevolverSettingsXml.Constants.V0001.WireframeColor, HSLColorXmlReader.BuildObject, HSLColorXmlBuilder.BuildElement));

        public static readonly HSLColor     SurfaceColorDefault                 = HSLColor.FromArgb(255, 105, 237, 74);
        public static readonly AtomicElement<HSLColor>  SurfaceColorElement                 = new AtomicElement<HSLColor>("_surfaceColor", () => SurfaceColorDefault,
                                                                                            new AtomicVersion<HSLColor>(1, RevolverSettingsXml.Constants.V0001.SurfaceColor, HSLColorXmlReader.BuildObject, HSLColorXmlBuilder.BuildElement));

        /// <summary>
        /// Unlike the fields below, this has no AtomicElement descriptor; its value arrives through
        /// ApplyDialogSettings.
        /// </summary>
        private int _toolTipInitialShowDelay;

        public RevolverSettings()
        {
        }

        /// <summary>
        /// Copies only the tooltip delay from the host's dialog settings; a null argument throws
        /// NullReferenceException on member access.
        /// </summary>
        public void ApplyDialogSettings(PluginDialogSettings settings)
        {
            ToolTipInitialShowDelay = settings.ToolTipInitialShowDelay;
        }

        /// <summary>
        /// Both unit properties cast SettingsSource to IUnitSettings on every read. The cast throws
        /// InvalidCastException when the source does not implement that interface, and a null
        /// source fails on member access.
        /// </summary>
        public String LengthUnitsLabel
        {
            get { return UnitsLabels.UnitsLabelFromUnits(((IUnitSettings)SettingsSource).LengthUnits); }
        }

        public String LengthUnitsToolTip
        {
            get { return UnitsLabels.LengthUnitsTooltipFromUnits(((IUnitSettings)SettingsSource).LengthUnits); }
        }

        public int ToolTipInitialShowDelay
        {
            get { return _toolTipInitialShowDelay; }
            set { Set(() => ToolTipInitialShowDelay, ref _toolTipInitialShowDelay, value); }
        }

        public String UiCulture => String.Empty;

        public Point MainWindowLocation { get => _mainWindowLocation; set => Set(() => MainWindowLocation, ref _mainWindowLocation, value); }
        public Size MainWindowSize
        {
            get
            {
                // If either side is below 10, the getter writes the default straight into the
                // field without going through Set. For example, a stored 1680 by 5 is returned as
                // 1680 by 1050.
                if (_mainWindowSize.Width < MinimumMainWindowSize || _mainWindowSize.Height < MinimumMainWindowSize)
                    _mainWindowSize = MainWindowSizeDefault;

                return _mainWindowSize;
            }
            set => Set(() => MainWindowSize, ref _mainWindowSize, value);
        }
        public bool MainWindowMaximized { get => _mainWindowMaximized; set => Set(() => MainWindowMaximized, ref _mainWindowMaximized, value); }
        /// <summary>
        /// The event fires after Set on each assignment, even when the value did not change.
        /// </summary>
        public bool ShowWireFrameOnly { get => _showWireFrameOnly; set { Set(() => ShowWireFrameOnly, ref _showWireFrameOnly, value); ShowWireFrameOnlyChanged?.Invoke(this, EventArgs.Empty); } }
        public int GoreCount
        {
            get => _goreCount;
            set
            {
                // The value is clamped into 3 to 100 before it is stored: 1 becomes 3, 250 becomes
                // 100, and 15 stays 15.
                if (value < MinimumGoreCount)
                    value = MinimumGoreCount;
                else if (value > MaximumGoreCount)
                    value = MaximumGoreCount;

                Set(() => GoreCount, ref _goreCount, value);

                // Raised on every assignment, including when the clamped value equals the current
                // one.
                GoreCountChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Both colour properties follow the same pattern as ShowWireFrameOnly: Set, then raise the
        /// matching event unconditionally.
        /// </summary>
        public HSLColor WireframeColor { get => _wireframeColor; set { Set(() => WireframeColor, ref _wireframeColor, value); WireFrameColorChanged?.Invoke(this, EventArgs.Empty); } }
        public HSLColor SurfaceColor { get => _surfaceColor; set { Set(() => SurfaceColor, ref _surfaceColor, value); SurfaceColorChanged?.Invoke(this, EventArgs.Empty); } }

        /// <summary>
        /// All four events carry EventArgs.Empty, so handlers must read the new value from the
        /// property.
        /// </summary>
        public event EventHandler ShowWireFrameOnlyChanged;
        public event EventHandler GoreCountChanged;
        public event EventHandler WireFrameColorChanged;
        public event EventHandler SurfaceColorChanged;
        #endregion

        #region Fields
        // Min/max values for general settings
        private const double MinimumMainWindowSize = 10.0;
        /// <summary>
        /// Bounds used only by the GoreCount setter.
        /// </summary>
        private const int MinimumGoreCount = 3;
        private const int MaximumGoreCount = 100;

        /// <summary>
        /// The fields start at the static defaults above, so a fresh instance holds default
        /// settings until something assigns them.
        /// </summary>
        Point           _mainWindowLocation     = MainWindowLocationDefault;
        Size            _mainWindowSize         = MainWindowSizeDefault;
        bool            _mainWindowMaximized    = MainWindowMaximizedDefault;
        bool            _showWireFrameOnly      = ShowWireFrameOnlyDefault;
        int             _goreCount              = GoreCountDefault;
        HSLColor        _wireframeColor         = WireframeColorDefault;
        HSLColor        _surfaceColor           = SurfaceColorDefault;
        #endregion
    }
}
