/*
 * Stores the options of the duplicate-array tool as settings derived from ToolSettingsBase. Each
 * option follows one pattern: a static default, a static AtomicElement describing its stored form,
 * a private field that starts at the default, and a public property whose setter goes through the
 * base Set method. The static constructor builds every default and element once per type, before
 * any instance exists, so each new instance starts with the same fifteen values. The overrides
 * name the tool type, the title and the category these settings belong to.
 */
using System;
using System.Linq.Expressions;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;


namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Array
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        #region static

        /// <summary>
        /// Defaults are readonly statics rather than constants and are assigned in the static
        /// constructor, which also passes each one to its element.
        /// </summary>
        public static readonly int RowsDefault;
        /// <summary>
        /// Each element pairs the name of its backing field with the default and a list of
        /// versions; every option here defines only version 1, keyed by its constant in
        /// ToolSettingsXmlConstants.V0001.
        /// </summary>
        public static readonly AtomicElement<int> RowsElement;
        public static readonly int ColumnsDefault;
        public static readonly AtomicElement<int> ColumnsElement;
        public static readonly bool RowsAndColumnsUpdateDefault;
        public static readonly AtomicElement<bool> RowsAndColumnsUpdatelement;

        public static readonly double RowSpacingDefault;
        public static readonly AtomicElement<double> RowSpacingElement;
        public static readonly double ColumnSpacingDefault;
        public static readonly AtomicElement<double> ColumnSpacingElement;
        public static readonly bool AutoSpacingDefault;
        public static readonly AtomicElement<bool> AutoSpacingElement;
        public static readonly bool RowsAndColumnsSpacingUpdateDefault;
        public static readonly AtomicElement<bool> RowsAndColumnsSpacingUpdateElement;

        public static readonly bool ScaleResultDefault;
        public static readonly AtomicElement<bool> ScaleResultElement;
        public static readonly bool ScaleResultUpdateDefault;
        public static readonly AtomicElement<bool> ScaleResultUpdateElement;
        public static readonly double ScaleWidthDefault;
        public static readonly AtomicElement<double> ScaleWidthElement;
        public static readonly double ScaleHeightDefault;
        public static readonly AtomicElement<double> ScaleHeightElement;
        public static readonly bool AutoScaleDefault;
        public static readonly AtomicElement<bool> AutoScaleElement;
        public static readonly bool ScaleUpdateDefault;
        public static readonly AtomicElement<bool> ScaleUpdateElement;

        public static readonly bool ShowOriginalDefault;
        public static readonly AtomicElement<bool> ShowOriginalElement;
        public static readonly bool ShowOriginalUpdateDefault;
        public static readonly AtomicElement<bool> ShowOriginalUpdateElement;

        /// <summary>
        /// Within each block the default is assigned before its element is built, because the
        /// element receives the default by value at construction; swapping the two lines would hand
        /// the element 0, 0.0 or false, so RowsElement would hold 0 instead of 2.
        /// </summary>
        static ToolSettings()
        {
            RowsDefault = 2;
            // nameof(_rows) yields the text "_rows", so the element's name follows the private
            // field and changes if the field is renamed; ReadAsInteger matches the int element, as
            // ReadAsBoolean and ReadAsDouble match the bool and double ones.
            RowsElement = new AtomicElement<int>(
                nameof(_rows),
                RowsDefault,
                new[] { new AtomicVersion<int>(1, ToolSettingsXmlConstants.V0001.Rows, AtomicReader.ReadAsInteger,
                    AtomicBuilder.BuildAsIs) }
            );

            ColumnsDefault = 2;
            ColumnsElement = new AtomicElement<int>(
                nameof(_columns),
                ColumnsDefault,
                new[] { new AtomicVersion<int>(1, ToolSettingsXmlConstants.V0001.Columns, AtomicReader.ReadAsInteger,
                    AtomicBuilder.BuildAsIs) }
            );

            RowsAndColumnsUpdateDefault = true;
            RowsAndColumnsUpdatelement = new AtomicElement<bool>(
                nameof(_rowsAndColumnsUpdate),
                RowsAndColumnsUpdateDefault,
                new[] { new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.RowsAndColumnsUpdate, AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs) }
            );

            // Both spacings start at 0.0 while AutoSpacing starts true; this class only stores the
            // three values and never derives spacing itself.
            RowSpacingDefault = 0.0;
            RowSpacingElement = new AtomicElement<double>(
                nameof(_rowSpacing),
                RowSpacingDefault,
                new[] { new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.RowSpacing, AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs) }
            );

            ColumnSpacingDefault = 0.0;
            ColumnSpacingElement = new AtomicElement<double>(
                nameof(_columnSpacing),
                ColumnSpacingDefault,
                new[] { new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.ColumnSpacing, AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs) }
            );

            AutoSpacingDefault = true;
            AutoSpacingElement = new AtomicElement<bool>(
                nameof(_autoSpacing),
                AutoSpacingDefault,
                new[] { new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.AutoSpacing, AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs) }
            );

            RowsAndColumnsSpacingUpdateDefault = true;
            RowsAndColumnsSpacingUpdateElement = new AtomicElement<bool>(
                nameof(_rowsAndColumnsSpacingUpdate),
                RowsAndColumnsSpacingUpdateDefault,
                new[] { new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.RowsAndColumnsSpacingUpdate,
                    AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs) }
            );

            // Every bool option in this class defaults to true, the doubles start at 0.0 and the
            // two ints at 2.
            ScaleResultDefault = true;
            ScaleResultElement = new AtomicElement<bool>(
                nameof(_scaleResult),
                ScaleResultDefault,
                new[] { new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.ScaleResult, AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs) }
            );
            ScaleResultUpdateDefault = true;
            ScaleResultUpdateElement = new AtomicElement<bool>(
                nameof(_scaleResultUpdate),
                ScaleResultUpdateDefault,
                new[] { new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.ScaleResultUpdate, AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs) }
            );
            // Scale width and height default to 0.0 alongside AutoScale true; nothing here checks
            // that a width or height is positive.
            ScaleWidthDefault = 0.0;
            ScaleWidthElement = new AtomicElement<double>(
                nameof(_scaleWidth),
                ScaleWidthDefault,
                new[] { new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.ScaleWidth, AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs) }
            );
            ScaleHeightDefault = 0.0;
            ScaleHeightElement = new AtomicElement<double>(
                nameof(_scaleHeight),
                ScaleHeightDefault,
                new[] { new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.ScaleHeight, AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs) }
            );
            AutoScaleDefault = true;
            AutoScaleElement = new AtomicElement<bool>(
                nameof(_autoScale),
                AutoScaleDefault,
                new[] { new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.AutoScale, AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs) }
            );
            ScaleUpdateDefault = true;
            ScaleUpdateElement = new AtomicElement<bool>(
                nameof(_scaleUpdate),
                ScaleUpdateDefault,
                new[] { new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.ScaleUpdate, AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs) }
            );
            ShowOriginalDefault = true;
            ShowOriginalElement = new AtomicElement<bool>(
                nameof(_showOriginal),
                ShowOriginalDefault,
                new[] { new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.ShowOriginal, AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs) }
            );

            ShowOriginalUpdateDefault = true;
            ShowOriginalUpdateElement = new AtomicElement<bool>(
                nameof(_showOriginalUpdate),
                ShowOriginalUpdateDefault,
                new[] { new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.ShowOriginalUpdate, AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs) }
            );
        }


        #endregion

        #region fields

        /// <summary>
        /// These initializers read the static defaults; the static constructor has already run by
        /// then, so each field gets the value assigned there rather than 0 or false.
        /// </summary>
        private int _rows = RowsDefault;
        private int _columns = ColumnsDefault;
        private bool _rowsAndColumnsUpdate = RowsAndColumnsUpdateDefault;
        private double _rowSpacing = RowSpacingDefault;
        private double _columnSpacing = ColumnSpacingDefault;
        private bool _autoSpacing = AutoSpacingDefault;
        private bool _rowsAndColumnsSpacingUpdate = RowsAndColumnsSpacingUpdateDefault;
        private bool _scaleResult = ScaleResultDefault;
        private bool _scaleResultUpdate = ScaleResultUpdateDefault;
        private double _scaleWidth = ScaleWidthDefault;
        private double _scaleHeight = ScaleHeightDefault;
        private bool _autoScale = AutoScaleDefault;
        private bool _scaleUpdate = ScaleUpdateDefault;
        private bool _showOriginal = ShowOriginalDefault;
        private bool _showOriginalUpdate = ShowOriginalUpdateDefault;

        #endregion

        #region public override

        /// <summary>
        /// Title and Category are looked up in the project's resources each time the getter runs,
        /// not cached in the instance.
        /// </summary>
        public override string Title => Quaneren.Presentation.Core.Properties.Resources.DuplicateArray;
        /// <summary>
        /// Links these settings to the Tool class in this namespace through the type that
        /// ToolSettingsBase exposes.
        /// </summary>
        public override Type ToolType => typeof(Tool);

        public override string Category => Quaneren.Presentation.Core.Properties.Resources.Actions;

        #endregion

        #region public

        /// <summary>
        /// Rows accepts any int, including zero or negative values; this class enforces no range.
        /// </summary>
        public int Rows
        {
            get { return _rows; }
            // The lambda hands Set the property as an expression tree, and the field is passed by
            // reference so Set can assign it; every property below uses the same form.
            set { Set(() => Rows, ref _rows, value); }

        }

        public int Columns
        {
            get { return _columns; }
            set { Set(() => Columns, ref _columns, value); }
        }

        public bool RowsAndColumnsUpdate
        {
            get { return _rowsAndColumnsUpdate; }
            set { Set(() => RowsAndColumnsUpdate, ref _rowsAndColumnsUpdate, value); }
        }

        /// <summary>
        /// Spacing properties hold plain doubles with no check for negative, NaN or infinite
        /// values.
        /// </summary>
        public double RowSpacing
        {
            get { return _rowSpacing; }
            set { Set(() => RowSpacing, ref _rowSpacing, value); }
        }

        public double ColumnSpacing
        {
            get { return _columnSpacing; }
            set { Set(() => ColumnSpacing, ref _columnSpacing, value); }
        }

        public bool AutoSpacing
        {
            get { return _autoSpacing; }
            set { Set(() => AutoSpacing, ref _autoSpacing, value); }
        }

        public bool RowsAndColumnsSpacingUpdate
        {
            get { return _rowsAndColumnsSpacingUpdate; }
            set { Set(() => RowsAndColumnsSpacingUpdate, ref _rowsAndColumnsSpacingUpdate, value); }
        }

        public bool ScaleResult
        {
            get { return _scaleResult; }
            set { Set(() => ScaleResult, ref _scaleResult, value); }
        }

        public bool ScaleResultUpdate
        {
            get { return _scaleResultUpdate; }
            set { Set(() => ScaleResultUpdate, ref _scaleResultUpdate, value); }
        }

        /// <summary>
        /// ScaleWidth and ScaleHeight are separate values, so width and height can differ.
        /// </summary>
        public double ScaleWidth
        {
            get { return _scaleWidth; }
            set { Set(() => ScaleWidth, ref _scaleWidth, value); }
        }

        public double ScaleHeight
        {
            get { return _scaleHeight; }
            set { Set(() => ScaleHeight, ref _scaleHeight, value); }
        }

        public bool AutoScale
        {
            get { return _autoScale; }
            set { Set(() => AutoScale, ref _autoScale, value); }
        }

        public bool ScaleUpdate
        {
            get { return _scaleUpdate; }
            set { Set(() => ScaleUpdate, ref _scaleUpdate, value); }
        }

        public bool ShowOriginal
        {
            get { return _showOriginal; }
            set { Set(() => ShowOriginal, ref _showOriginal, value); }
        }

        /// <summary>
        /// Last of the fifteen properties; a new option needs a default, an element with its XML
        /// constant, a field and a property in the same pattern to match the rest.
        /// </summary>
        public bool ShowOriginalUpdate
        {
            get { return _showOriginalUpdate; }
            set { Set(() => ShowOriginalUpdate, ref _showOriginalUpdate, value); }
        }

        #endregion
    }
}
