/*
 * Holds the polar array tool's stored values: angle to fill, count and centre. Each is paired with
 * a flag that decides whether the tool writes its final value back on cleanup. Every value has a
 * static default that seeds its field, and a static AtomicElement that ties the field name and
 * default to its version 1 XML name, reader and builder. Title, Category and ToolType link these
 * settings to the Tool class.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.PolarArray
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        #region Fields

        /// <summary>
        /// Instance fields start from the static defaults below. Static fields are set before any
        /// instance exists, so the defaults are ready here.
        /// </summary>
        private double _angleToFill = AngleToFillDefault;
        private bool _angleToFillUpdate = AngleToFillUpdateDefault;

        private int _count = CountDefault;
        private bool _countUpdate = CountUpdateDefault;

        private double _centerX = CenterXDefault;
        private double _centerY = CenterYDefault;
        private bool _centerUpdate = CenterUpdateDefault;

        #endregion

        #region Overrides of ToolSettingsBase

        public override string Title => Resources.DuplicatePolarArrayLabel;

        public override Type ToolType => typeof(Tool);

        public override string Category => Resources.Actions;

        #endregion

        #region Shared Angle Settings

        /// <summary>
        /// Angle in radians, as the default's conversion from degrees shows. The tool reads it on
        /// start and bounds later edits made through its own Angle property to ±2π.
        /// </summary>
        public double AngleToFill
        {
            get => _angleToFill;
            set => Set(() => AngleToFill, ref _angleToFill, value);
        }

        /// <summary>
        /// When true, Tool.Cleanup copies the tool's last angle here; when false the stored angle
        /// is kept.
        /// </summary>
        public bool AngleToFillUpdate
        {
            get => _angleToFillUpdate;
            set => Set(() => AngleToFillUpdate, ref _angleToFillUpdate, value);
        }

        #endregion

        #region Shared Count Settings

        /// <summary>
        /// The tool accepts 2 to 100. The default of 2 gives a single copy, turned by the whole
        /// angle to fill.
        /// </summary>
        public int Count
        {
            get => _count;
            set => Set(() => Count, ref _count, value);
        }

        public bool CountUpdate
        {
            get => _countUpdate;
            set => Set(() => CountUpdate, ref _countUpdate, value);
        }

        #endregion

        #region Shared Center Settings

        /// <summary>
        /// Centre in pattern coordinates; the tool places its marker here on start.
        /// </summary>
        public double CenterX
        {
            get => _centerX;
            set => Set(() => CenterX, ref _centerX, value);
        }

        public double CenterY
        {
            get => _centerY;
            set => Set(() => CenterY, ref _centerY, value);
        }

        /// <summary>
        /// One flag covers both coordinates, so Cleanup writes or keeps X and Y together.
        /// </summary>
        public bool CenterUpdate
        {
            get => _centerUpdate;
            set => Set(() => CenterUpdate, ref _centerUpdate, value);
        }

        #endregion
        
        #region Default and Element

        public static readonly double AngleToFillDefault = CallabexMath.ToRadians(10);

        /// <summary>
        /// Pairs the field name _angleToFill and its default with one version entry: format version
        /// 1, its XML name, the double reader and the as-is builder.
        /// </summary>
        public static readonly AtomicElement<double> AngleToFillElement = new AtomicElement<double>("_angleToFill", AngleToFillDefault,
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.AngleToFill, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        public static readonly bool AngleToFillUpdateDefault = true;

        public static readonly AtomicElement<bool> AngleToFillUpdateElement = new AtomicElement<bool>("_angleToFillUpdate", AngleToFillUpdateDefault,
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.AngleToFillUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));


        public static readonly int CountDefault = 2;

        public static readonly AtomicElement<int> CountElement = new AtomicElement<int>("_count", CountDefault,
            new AtomicVersion<int>(1, ToolSettingsXmlConstants.V0001.Count, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

        public static readonly bool CountUpdateDefault = true;

        public static readonly AtomicElement<bool> CountUpdateElement = new AtomicElement<bool>("_countUpdate", CountUpdateDefault,
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.CountUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));


        /// <summary>
        /// With both defaults at zero the centre starts at the origin, where the tool's rotation
        /// needs no translation.
        /// </summary>
        public static readonly double CenterXDefault = 0;

        public static readonly AtomicElement<double> CenterXElement = new AtomicElement<double>("_centerX", CenterXDefault,
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.CenterX, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        public static readonly double CenterYDefault = 0;

        public static readonly AtomicElement<double> CenterYElement = new AtomicElement<double>("_centerY", CenterYDefault,
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.CenterY, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

        public static readonly bool CenterUpdateDefault = true;

        public static readonly AtomicElement<bool> CenterUpdateElement = new AtomicElement<bool>("_centerUpdate", CenterUpdateDefault,
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.CenterUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        #endregion
    }
}
