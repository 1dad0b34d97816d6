/*
 * Holds the options for duplicating shapes into a grid of rows and columns: the counts, the
 * spacing between rows and between columns, an automatic-spacing flag, and scaling options with
 * width and height values, an aspect-ratio flag and automatic scaling. Every option follows one
 * pattern: a private field seeded from a static default, a property whose setter goes through Set
 * so PropertyChanged fires only on a real change, and a static AtomicElement. That element names
 * the field and its default and maps version 1 to an XML name, a reader and a builder. Values are
 * stored exactly as set or loaded, and this class holds no logic linking them.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;

using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Pattern.Tools;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    /// <summary>Represents the tool settings for duplicating shapes into an array of rows and columns.</summary>
    #region Obfuscation
    [global::System.Reflection.Obfuscation(Exclude = true)]
    #endregion
    public class DuplicateArrayToolSettings
        : EditingToolSettings
    {
        #region Tools
        /// <summary>
        /// Links these settings to DuplicateArrayTool.
        /// </summary>
        public override Type ToolType { get { return typeof(DuplicateArrayTool); } }
        #endregion

        #region Rows Setting
        /// <summary>
        /// With RowsDefault and ColumnsDefault both at 2, a fresh instance describes a grid of 2
        /// rows by 2 columns.
        /// </summary>
        public int Rows
        {
            get { return _rows; }
            set { Set(() => Rows, ref _rows, value); }
        }
        private int _rows = RowsDefault;
        /// <summary>
        /// Declared before RowsElement because static readonly fields initialise in text order;
        /// declared after, the element would be given 0.
        /// </summary>
        public static readonly int RowsDefault = 2;
        /// <summary>
        /// Version 1 parses the stored text as an integer and writes the int unchanged.
        /// </summary>
        public static readonly AtomicElement<int> RowsElement =
        new AtomicElement<int>(@"_rows",
            RowsDefault,
            new[]
            {
                new AtomicVersion<int>(1,
                    DuplicateArrayToolSettingsXml.Constants.V0001.Rows,
                    AtomicReader.ReadAsInteger,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Columns Setting
        /// <summary>
        /// Accepts any int; no lower bound is applied in this class.
        /// </summary>
        public int Columns
        {
            get { return _columns; }
            set { Set(() => Columns, ref _columns, value); }
        }
        private int _columns = ColumnsDefault;
        public static readonly int ColumnsDefault = 2;
        public static readonly AtomicElement<int> ColumnsElement =
        new AtomicElement<int>(@"_columns",
            ColumnsDefault,
            new[]
            {
                new AtomicVersion<int>(1,
                    DuplicateArrayToolSettingsXml.Constants.V0001.Columns,
                    AtomicReader.ReadAsInteger,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Row Spacing Setting
        /// <summary>
        /// Defaults to 0, while AutoRowAndColumnSpacing defaults to true. The two values are stored
        /// independently of each other.
        /// </summary>
        public double RowSpacing
        {
            get { return _rowSpacing; }
            set { Set(() => RowSpacing, ref _rowSpacing, value); }
        }
        private double _rowSpacing = RowSpacingDefault;
        public static readonly double RowSpacingDefault = 0;
        public static readonly AtomicElement<double> RowSpacingElement =
        new AtomicElement<double>(@"_rowSpacing",
            RowSpacingDefault,
            new[]
            {
                new AtomicVersion<double>(1,
                    DuplicateArrayToolSettingsXml.Constants.V0001.RowSpacing,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Column Spacing Setting
        /// <summary>
        /// Pairs with RowSpacing, with the same default of 0.
        /// </summary>
        public double ColumnSpacing
        {
            get { return _columnSpacing; }
            set { Set(() => ColumnSpacing, ref _columnSpacing, value); }
        }
        private double _columnSpacing = ColumnSpacingDefault;
        public static readonly double ColumnSpacingDefault = 0;
        public static readonly AtomicElement<double> ColumnSpacingElement =
        new AtomicElement<double>(@"_columnSpacing",
            ColumnSpacingDefault,
            new[]
            {
                new AtomicVersion<double>(1,
                    DuplicateArrayToolSettingsXml.Constants.V0001.ColumnSpacing,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Auto Row And Column Spacing Setting
        /// <summary>
        /// A single flag covers both the row and column directions.
        /// </summary>
        public bool AutoRowAndColumnSpacing
        {
            get { return _autoRowAndColumnSpacing; }
            set { Set(() => AutoRowAndColumnSpacing, ref _autoRowAndColumnSpacing, value); }
        }
        private bool _autoRowAndColumnSpacing = AutoRowAndColumnSpacingDefault;
        public static readonly bool AutoRowAndColumnSpacingDefault = true;
        public static readonly AtomicElement<bool> AutoRowAndColumnSpacingElement =
        new AtomicElement<bool>(@"_autoRowAndColumnSpacing",
            AutoRowAndColumnSpacingDefault,
            new[]
            {
                new AtomicVersion<bool>(1,
                    DuplicateArrayToolSettingsXml.Constants.V0001.AutoRowAndColumnSpacing,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Scale Setting
        /// <summary>
        /// Off by default, whereas AutoScaling defaults to on. Each flag is saved on its own, and
        /// no combination is enforced here.
        /// </summary>
        public bool IsScaling
        {
            get { return _isScaling; }
            set { Set(() => IsScaling, ref _isScaling, value); }
        }
        private bool _isScaling = IsScalingDefault;
        public static readonly bool IsScalingDefault = false;
        public static readonly AtomicElement<bool> IsScalingElement =
        new AtomicElement<bool>(@"_isScaling",
            IsScalingDefault,
            new[]
            {
                new AtomicVersion<bool>(1,
                    DuplicateArrayToolSettingsXml.Constants.V0001.IsScaling,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Maintain Scale Aspect Ratio Setting
        /// <summary>
        /// Off by default. Setting it does not change ScaleWidth or ScaleHeight in this class.
        /// </summary>
        public bool IsMaintainingAspectRatio
        {
            get { return _isMaintainingAspectRatio; }
            set { Set(() => IsMaintainingAspectRatio, ref _isMaintainingAspectRatio, value); }
        }
        private bool _isMaintainingAspectRatio = IsMaintainingAspectRatioDefault;
        public static readonly bool IsMaintainingAspectRatioDefault = false;
        public static readonly AtomicElement<bool> IsMaintainingAspectRatioElement =
        new AtomicElement<bool>(@"_isMaintainingAspectRatio",
            IsMaintainingAspectRatioDefault,
            new[]
            {
                new AtomicVersion<bool>(1,
                    DuplicateArrayToolSettingsXml.Constants.V0001.IsMaintainingAspectRatio,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Scale Width
        /// <summary>
        /// Defaults to 1, matching ScaleHeight, so a fresh instance holds equal width and height
        /// values.
        /// </summary>
        public double ScaleWidth
        {
            get { return _scaleWidth; }
            set { Set(() => ScaleWidth, ref _scaleWidth, value); }
        }
        private double _scaleWidth = ScaleWidthDefault;
        public static readonly double ScaleWidthDefault = 1;
        public static readonly AtomicElement<double> ScaleWidthElement =
        new AtomicElement<double>(@"_scaleWidth",
            ScaleWidthDefault,
            new[]
            {
                new AtomicVersion<double>(1,
                    DuplicateArrayToolSettingsXml.Constants.V0001.ScaleWidth,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Scale Height
        /// <summary>
        /// Stored separately from ScaleWidth; any link between the two values comes from outside
        /// this class.
        /// </summary>
        public double ScaleHeight
        {
            get { return _scaleHeight; }
            set { Set(() => ScaleHeight, ref _scaleHeight, value); }
        }
        private double _scaleHeight = ScaleHeightDefault;
        public static readonly double ScaleHeightDefault = 1;
        public static readonly AtomicElement<double> ScaleHeightElement =
        new AtomicElement<double>(@"_scaleHeight",
            ScaleHeightDefault,
            new[]
            {
                new AtomicVersion<double>(1,
                    DuplicateArrayToolSettingsXml.Constants.V0001.ScaleHeight,
                    AtomicReader.ReadAsDouble,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion

        #region Auto Scaling
        /// <summary>
        /// Defaults to true. Like every other setting here, it is serialised only under version 1
        /// of the format.
        /// </summary>
        public bool AutoScaling
        {
            get { return _autoScaling; }
            set { Set(() => AutoScaling, ref _autoScaling, value); }
        }
        private bool _autoScaling = AutoScalingDefault;
        public static readonly bool AutoScalingDefault = true;
        /// <summary>
        /// The same single-version boolean element as the other flags: it reads the value as a
        /// boolean and writes it unchanged.
        /// </summary>
        public static readonly AtomicElement<bool> AutoScalingElement =
        new AtomicElement<bool>(@"_autoScaling",
            AutoScalingDefault,
            new[]
            {
                new AtomicVersion<bool>(1,
                    DuplicateArrayToolSettingsXml.Constants.V0001.AutoScaling,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
                    ,
            });
        #endregion
    }
}
