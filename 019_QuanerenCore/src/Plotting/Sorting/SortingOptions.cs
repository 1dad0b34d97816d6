/*
 * Holds the settings that steer sorting. Each setting has a default constant, a serialized field
 * and a read-only property. The constructor takes every setting and falls back on the defaults.
 * With builds a new instance that replaces only the arguments that are not null. OnDeserialized
 * restores defaults for numeric settings read back as zero or negative, and for an order list that
 * is missing or not four entries long, because deserialized objects skip the constructor.
 */
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SortingOptions : IExtensibleDataObject
    {
        // Sequence Rules
        public const ElementOptimization ElementOptimizationDefault = ElementOptimization.AllowReversal;
        /// <summary>
        /// The readonly fields are set only by the constructor or the serializer; the non-readonly
        /// doubles and the order list are not readonly because OnDeserialized may also overwrite
        /// them.
        /// </summary>
        [DataMember(Name = "ElementOptimization")]
        private readonly ElementOptimization _elementOptimization;

        public const CycleOptimization CycleOptimizationDefault = CycleOptimization.EnforceInsideOut;
        [DataMember(Name = "CycleOptimization")]
        private readonly CycleOptimization _cycleOptimization;

        public const MarkSortOrder MarkingOrderDefault = MarkSortOrder.Normal;
        [DataMember(Name = "MarkingOrder")]
        private readonly MarkSortOrder _markingOrder;

        public const bool HorizontalVerticalSortingEnabledDefault = false;
        [DataMember(Name = "HorizontalVerticalSortingEnabled")]
        private readonly bool _horizVertSortingEnabled;

        [DataMember(Name = "HorizontalVerticalSortingOrder")]
        private readonly HorizontalVerticalSortOrder _hVSortingOrder;

        /// <summary>
        /// List of HorizontalVerticalSortingOrder values whose default is Discrete, Other,
        /// Horizontal, Vertical; the constructor copies whatever sequence it is given, without
        /// checking its length.
        /// </summary>
        [DataMember(Name = "HorizontalVerticalSortOrdering")]
        private List<HorizontalVerticalSortingOrder> _horizontalVerticalSortingOrder;

        /// <summary>
        /// Used as the default tolerance both by the constructor and by OnDeserialized.
        /// </summary>
        public const double HorizontalVerticalTolerance = 0.001;
        [DataMember(Name = "HorizontalVerticalTolerence")]
        private double _horizontalVerticalTolerence;

        // Optimization Rules
        public const bool RemoveCommonLinesDefault = false;
        [DataMember(Name = "RemoveCommonLines")]
        private readonly bool _removeCommonLines;

        public const double CommonLineToleranceDefault = 0.011;
        [DataMember(Name = "CommonLineTolerence")]
        private double _commonLineTolerence;

        // Omit Material Lines
        public const bool OmitLinesOnMaterialEdgeDefault = false;
        [DataMember(Name = "OmitLinesOnMaterialEdge")]
        private readonly bool _omitLinesOnMaterialEdge;

        public const double MaterialEdgeToleranceDefault = 0.011;
        [DataMember(Name = "MaterialEdgeTolerance")]
        private double _materialEdgeTolerance;

        // Other
        public const double ColumnWidthDefault = 20.0;
        /// <summary>
        /// The constructor always overwrites this initializer; after deserialization OnDeserialized
        /// supplies 20.0 when the stored value is zero or negative.
        /// </summary>
        [DataMember(Name = "ColumnWidth")]
        private double _columnWidth = ColumnWidthDefault;

        public const bool EnableFramingDefault = false;
        [DataMember(Name = "EnableFraming")]
        private readonly bool _enableFraming;

        public const double DefaultFrameSize = 118.0;
        [DataMember(Name = "FrameSize")]
        private double _frameSize;

        public const double DefaultAlignLineLength = 0.5;
        [DataMember(Name = "AlignLineLength")]
        private double _alignLineLength;

        public ElementOptimization ElementOptimization { get { return _elementOptimization; } }
        public CycleOptimization CycleOptimization { get { return _cycleOptimization; } }
        public MarkSortOrder MarkingOrder { get { return _markingOrder; } }
        public bool HorizontalVerticalSortingEnabled { get { return _horizVertSortingEnabled; } }
        /// <summary>
        /// Returns the internal list itself, so a caller that changes it changes this instance.
        /// </summary>
        public List<HorizontalVerticalSortingOrder> HorizontalVerticalSortOrdering { get { return _horizontalVerticalSortingOrder; } }
        public double HorizontalVerticalTolerence { get { return _horizontalVerticalTolerence; } }
        public bool RemoveCommonLines { get { return _removeCommonLines; } }
        public double CommonLineTolerence { get { return _commonLineTolerence; } }
        public bool OmitLinesOnMaterialEdge { get { return _omitLinesOnMaterialEdge; } }
        public double MaterialEdgeTolerance { get { return _materialEdgeTolerance; } }
        public double ColumnWidth { get { return _columnWidth; } }
        public bool EnableFraming { get { return _enableFraming; } }
        public double FrameSize { get { return _frameSize; } }
        public double AlignLineLength { get { return _alignLineLength; } }
        /// <summary>
        /// Keeps serialized members that this class does not declare, so they are written back out
        /// on the next serialization.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Runs after data-contract deserialization and treats any tolerance, width, frame size or
        /// align length that is zero or negative as unset. For example, a stored ColumnWidth of 0
        /// becomes 20.0 and a FrameSize of -5 becomes 118.0. Booleans and enums are left as read.
        /// The constructor applies none of these checks, so a 0 passed to it stays 0.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext c)
        {
            //Set Default Values
            if (_commonLineTolerence <= 0)
                _commonLineTolerence = CommonLineToleranceDefault;
            if (_horizontalVerticalTolerence <= 0)
                _horizontalVerticalTolerence = HorizontalVerticalTolerance;
            if (_columnWidth <= 0)
                _columnWidth = ColumnWidthDefault;
            // An order list of the wrong length is replaced as a whole with the default, not
            // patched; for example, three entries become the default four.
            if (_horizontalVerticalSortingOrder == null || _horizontalVerticalSortingOrder.Count != 4)
                _horizontalVerticalSortingOrder = new List<HorizontalVerticalSortingOrder>(DefaultHorizontalVerticalSortingOrder());
            if (_alignLineLength <= 0)
                _alignLineLength = DefaultAlignLineLength;
            if (_frameSize <= 0)
                _frameSize = DefaultFrameSize;
            if (_materialEdgeTolerance <= 0)
                _materialEdgeTolerance = MaterialEdgeToleranceDefault;
        }

        /// <summary>
        /// Yields a fresh sequence on each call, and every caller here copies it into its own List,
        /// so no two instances share one.
        /// </summary>
        public static IEnumerable<HorizontalVerticalSortingOrder> DefaultHorizontalVerticalSortingOrder()
        {
            yield return HorizontalVerticalSortingOrder.Discrete;
            yield return HorizontalVerticalSortingOrder.Other;
            yield return HorizontalVerticalSortingOrder.Horizontal;
            yield return HorizontalVerticalSortingOrder.Vertical;
        }

        /// <summary>
        /// A null order list becomes the default four-entry order, and a given one is copied into a
        /// new List, so later changes to the caller's collection do not reach this instance.
        /// Numeric values are stored exactly as passed.
        /// </summary>
        public SortingOptions(double columnWidth = ColumnWidthDefault, ElementOptimization elementOptimization = ElementOptimizationDefault, CycleOptimization cycleOptimization = CycleOptimizationDefault, MarkSortOrder markingOrder = MarkingOrderDefault,
            bool horizontalVerticalSortingEnable = HorizontalVerticalSortingEnabledDefault, IEnumerable<HorizontalVerticalSortingOrder> horizontalVerticalSortingOrder = null, double horizontalVerticalTolerence = HorizontalVerticalTolerance,
            bool removeCommonLines = RemoveCommonLinesDefault, double commonLineTolerence = CommonLineToleranceDefault,
            bool enableFraming = EnableFramingDefault, double frameSize = DefaultFrameSize, double alignLineLength = DefaultAlignLineLength,
            bool omitLinesOnMaterialEdge = OmitLinesOnMaterialEdgeDefault, double materialEdgeTolerance = MaterialEdgeToleranceDefault)
        {
            _columnWidth = columnWidth;
            _elementOptimization = elementOptimization;
            _cycleOptimization = cycleOptimization;
            _markingOrder = markingOrder;
            _horizVertSortingEnabled = horizontalVerticalSortingEnable;
            _horizontalVerticalSortingOrder = horizontalVerticalSortingOrder == null ? new List<HorizontalVerticalSortingOrder>(DefaultHorizontalVerticalSortingOrder()) : new List<HorizontalVerticalSortingOrder>(horizontalVerticalSortingOrder);
            _horizontalVerticalTolerence = horizontalVerticalTolerence;
            _removeCommonLines = removeCommonLines;
            _commonLineTolerence = commonLineTolerence;
            _enableFraming = enableFraming;
            _frameSize = frameSize;
            _alignLineLength = alignLineLength;
            _omitLinesOnMaterialEdge = omitLinesOnMaterialEdge;
            _materialEdgeTolerance = materialEdgeTolerance;
        }

        /// <summary>
        /// Returns a new instance in which each non-null argument replaces the matching setting and
        /// every other setting is copied from this one; this instance is left unchanged. For
        /// example, options.With(columnWidth: 30) differs only in ColumnWidth.
        /// </summary>
        public SortingOptions With(
            double? columnWidth = null,
            ElementOptimization? elementOptimization = null,
            CycleOptimization? cycleOptimization = null,
            MarkSortOrder? markingOrder = null,
            bool? horizontalVerticalSortingEnable = null, List<HorizontalVerticalSortingOrder> horizontalVerticalSortingOrder = null, double? horizontalVerticalTolerence = null,
            bool? removeCommonLines = null, double? commonLineTolerence = null,
            bool? enableFraming = null, double? frameSize = null, double? alignLineLength = null,
            bool? omitLinesOnMaterialEdge = null, double? materialEdgeTolerance = null)
        {
            // A null order list keeps the current order, which the constructor then copies, so the
            // two instances never share a list; null cannot be used to reset the order to the
            // default.
            return new SortingOptions(
                columnWidth: columnWidth ?? _columnWidth,
                elementOptimization: elementOptimization ?? _elementOptimization,
                cycleOptimization: cycleOptimization ?? _cycleOptimization,
                markingOrder: markingOrder ?? _markingOrder,

                horizontalVerticalSortingEnable: horizontalVerticalSortingEnable ?? _horizVertSortingEnabled,
                horizontalVerticalSortingOrder: horizontalVerticalSortingOrder == null ? _horizontalVerticalSortingOrder : horizontalVerticalSortingOrder,
                horizontalVerticalTolerence: horizontalVerticalTolerence ?? _horizontalVerticalTolerence,

                removeCommonLines: removeCommonLines ?? _removeCommonLines,
                commonLineTolerence: commonLineTolerence ?? _commonLineTolerence,
                enableFraming: enableFraming ?? _enableFraming,
                frameSize: frameSize ?? _frameSize,
                alignLineLength: alignLineLength ?? _alignLineLength,

                omitLinesOnMaterialEdge: omitLinesOnMaterialEdge ?? _omitLinesOnMaterialEdge,
                materialEdgeTolerance: materialEdgeTolerance ?? _materialEdgeTolerance);
        }

        /// <summary>
        /// Text shown by the DebuggerDisplay attribute; it covers only seven settings and leaves
        /// out the tolerances, framing flag, align length, material-edge settings and the order
        /// list.
        /// </summary>
        public string DebuggerDisplay
        {
            get
            {
                return string.Format("Common ln rem: {0}, hvSort: {1}, col width: {2}, frame size: {3}, cycle: {4}, element: {5}, mark order: {6}",
                    RemoveCommonLines, HorizontalVerticalSortingEnabled, ColumnWidth, FrameSize, CycleOptimization,
                    ElementOptimization, MarkingOrder);
            }
        }

    }
}
