using System;
using System.Globalization;
using System.IO;
using Quaneren.Core;
using Quaneren.Core.Entities.Notches;
using WW.Cad.Model.Entities;

namespace Quaneren.Conversion.Dxf.Aama {
    using Project = Quaneren.Core.Project;
    /// <summary>
    /// Layer helpers for AAMA DXF files (ASTM D6673), where the layer number, not the colour,
    /// gives an entity its role: 1 piece boundary, 4 and 80 to 83 notches, 8 internal lines,
    /// 11 internal cutouts, 13 drill holes, 14 sew lines; everything else is annotation.
    /// </summary>
    public class AamaUtilities : Utilities {
        #region AAMA layer numbers
        internal const int BoundaryLayer = 1;
        internal const int NotchLayer = 4;
        internal const int InternalLinesLayer = 8;
        internal const int InternalCutoutsLayer = 11;
        internal const int DrillHolesLayer = 13;
        internal const int SewLinesLayer = 14;
        internal const int TNotchLayer = 80;
        internal const int CastleNotchLayer = 81;
        internal const int CheckNotchLayer = 82;
        internal const int UNotchLayer = 83;
        #endregion

        /// <summary>
        /// Reads the file's "UNITS:" text and sets the options' units: ENGLISH is inches, METRIC is
        /// millimetres. Options are left as they are when the text is missing.
        /// </summary>
        public void GetOptions(Stream stream, DxfLoadOptions options) {
            var reader = new StreamReader(stream);
            string line;
            while((line = reader.ReadLine()) != null) {
                int index = line.IndexOf("UNITS:", StringComparison.OrdinalIgnoreCase);
                if(index < 0)
                    continue;
                string units = line.Substring(index + "UNITS:".Length).Trim();
                if(units.StartsWith("ENGLISH", StringComparison.OrdinalIgnoreCase)) {
                    options.Units = LengthUnits.Inches;
                    return;
                }
                if(units.StartsWith("METRIC", StringComparison.OrdinalIgnoreCase)) {
                    options.Units = LengthUnits.Millimeters;
                    return;
                }
            }
        }

        /// <summary>
        /// The entity's layer name as an AAMA layer number, or -1 when it is not a number.
        /// </summary>
        public int GetLayerAsInt(DxfEntity entity) {
            string name = entity.Layer?.Name;
            return int.TryParse(name, NumberStyles.Integer, CultureInfo.InvariantCulture, out int layer) ? layer : -1;
        }

        /// <summary>
        /// The notch style of a notch point by its layer: 80 T-notch, 81 castle, 82 check (V),
        /// 4 and 83 slit.
        /// </summary>
        public Style GetNotchStyle(DxfPoint notch) {
            switch(GetLayerAsInt(notch)) {
                case TNotchLayer:
                    return Style.T;
                case CastleNotchLayer:
                    return Style.Castle;
                case CheckNotchLayer:
                    return Style.V;
                default:
                    return Style.Slit;
            }
        }

        /// <summary>
        /// AAMA files take their roles from layer numbers, so no colour makes a custom layer.
        /// </summary>
        public override bool IsDefaultColorIndex(int index) {
            return true;
        }

        public override bool IsCustomLayer(DxfEntity entity, out string layerName) {
            layerName = "";
            return false;
        }

        /// <summary>
        /// The output layer for an AAMA layer number; numbers without a fixed role go to a custom
        /// layer mapped under that number, or reference.
        /// </summary>
        public override Layer GetLayerFromColorIndex(int index) {
            switch(index) {
                case BoundaryLayer:
                case InternalCutoutsLayer:
                    return Project.DefaultCutLayer;
                case NotchLayer:
                case TNotchLayer:
                case CastleNotchLayer:
                case CheckNotchLayer:
                case UNotchLayer:
                    return Project.DefaultNotchLayer;
                case DrillHolesLayer:
                    return Project.DefaultDrillLayer;
                case InternalLinesLayer:
                case SewLinesLayer:
                    return Project.DefaultPlotLayer;
                default:
                    return GetCustomLayer(index);
            }
        }

        /// <summary>
        /// The output layer for the entity's AAMA layer number; a layer that is no number goes to
        /// the custom layer mapped under its name, or reference.
        /// </summary>
        public override Layer GetLayerFromEntity(DxfEntity entity) {
            int layer = GetLayerAsInt(entity);
            return layer < 0 ? GetCustomLayer(entity.Layer?.Name ?? "") : GetLayerFromColorIndex(layer);
        }
    }
}
