using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Security;

namespace Quaneren.Common.UI.Plugins
{
    /// <summary>
    /// The host application's UI settings and licence handed to a plug-in's dialog, which applies
    /// them to its own settings (see UiSettingsBase.ApplyDialogSettings).
    /// </summary>
    public class PluginDialogSettings
    {
        /// <summary>
        /// Values are stored as given, without checks. The dictionary is kept by reference, not
        /// copied, so later changes by the caller show through LengthUnitsDigitCount.
        /// </summary>
        public PluginDialogSettings(string uiCulture, LengthUnits lengthUnits, Dictionary<LengthUnits, ushort> lengthUnitsDigitCount, AngleUnits angleUnits,
            LengthUnits areaUnits, int toolTipInitialShowDelay, int selectedThemeIndex, RightsManagementBase rightsManagement)
        {
            UiCulture = uiCulture;
            LengthUnits = lengthUnits;
            LengthUnitsDigitCount = lengthUnitsDigitCount;
            AngleUnits = angleUnits;
            AreaUnits = areaUnits;
            ToolTipInitialShowDelay = toolTipInitialShowDelay;
            SelectedThemeIndex = selectedThemeIndex;
            RightsManagement = rightsManagement;
        }

        public string UiCulture { get; }

        public LengthUnits LengthUnits { get; }

        public Dictionary<LengthUnits, ushort> LengthUnitsDigitCount { get; }

        public AngleUnits AngleUnits { get; }

        public LengthUnits AreaUnits { get; }

        public int ToolTipInitialShowDelay { get; }

        public int SelectedThemeIndex { get; }

        /// <summary>
        /// The same rights management object is shared with the host.
        /// </summary>
        public RightsManagementBase RightsManagement { get; }
    }
}
