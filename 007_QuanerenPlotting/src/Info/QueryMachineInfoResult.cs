/*
 * Holds machine information parsed from a plotter's text report and derives capability checks from
 * it. The inherited ParseLine splits each "KEY: value" line and hands it to ParseParameter, which
 * stores recognized keys in the public fields; fields that are not reported keep their initializer
 * defaults. The properties compute the display name, plotter type, version-gated features and
 * table ranges from those fields on every access. Some keys interact, so line order matters: a
 * MULTI_THREAD line after CALLABEX_CONTROLLER overrides it. As a data contract, the class carries
 * its DataMember fields when serialized.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Plotting.Connections;
using Quaneren.Plotting.Plotters;

namespace Quaneren.Plotting.Info
{
    [Obfuscation( Exclude = true)]
    [DataContract( Name = "MachineInfo", Namespace = "http://quaneren.com/xml/plotting")]
    public class QueryMachineInfoResult : QueryResultBase 
    {
        /// <summary>
        /// Lines whose key is one of these two are accepted by ParseParameter and change nothing.
        /// </summary>
        public const string QueryMachineCommand = "QUERY_MACHINE_INFO";
        public const string EndQueryMachineCommand = "END_QUERY_MACHINE_INFO";
        public const string QueryMachineNotSupported = "'query_machine_info' not found";

        internal const int   LowerBoundXIndex = 5;
        internal const int   LowerBoundYIndex = 6;

        // Settings used by inliner to determine what to accept
        public const int OverUnderCutMinRadiusIndex = 44;
        public const int OverUnderCutClosenessIndex = 45;

        // Pen Settings
        public const int PS_PEN_X_OFFSET = 84;
        public const int PS_PEN_Y_OFFSET = 85;
        public const int PS_CUT1_X_OFFSET = 86;
        public const int PS_CUT1_Y_OFFSET = 87;
        public const int PS_CUT2_X_OFFSET = 88;
        public const int PS_CUT2_Y_OFFSET = 89;
        public const int PS_DRILL_X_OFFSET = 90;
        public const int PS_DRILL_Y_OFFSET = 91;

        /// <summary>
        /// MaxPointsPerSpline picks between these two limits.
        /// </summary>
        public const int OlderMaxPointsPerSpline = 100;
        public const int NewerMaxPointsPerSpline = 250;

        public const float DefaultTakeOffTableLength = 37;
        /// <summary>
        /// ApplyDefaultLowerBounds applies these lower bounds; CalcTableWidth also uses the Y value
        /// when no full size is known.
        /// </summary>
        public const float DefaultXRangeLow = -2.25f;
        public const float DefaultYRangeLow = -2.525f;

        /// <summary>
        /// CalcTableLength subtracts this from TableLength when no full table size is known.
        /// </summary>
        public const float GantryOverheadX = 4;
        public const float GantryWidth = 6;

        /// <summary>
        /// Set by CALLABEX_CONTROLLER. When true it bypasses the version checks in
        /// MaxPointsPerSpline, SupportsProjectNameOnDisplay and SupportsSmrtToolOffsets. It also
        /// enables the firmware-based LanguageVersion and the two upgrade checks.
        /// </summary>
        [DataMember]
        public bool   IsCallabexController;
        /// <summary>
        /// TableLength and TableWidth come from X-RANGE and Y-RANGE and serve as the high ends of
        /// the X and Y ranges.
        /// </summary>
        [DataMember]
        public float TableLength = 120f;
        [DataMember]
        public float TableWidth = 62f;
        /// <summary>
        /// FullTableLength stays 0 until ACTUAL-X-RANGE or ApplyLowerBounds sets it, and
        /// IsFullTableSizeSupported reads 0 as "not reported".
        /// </summary>
        [DataMember]
        public float FullTableLength;
        [DataMember]
        public float FullTableWidth;
        [DataMember]
        public float TakeOffTableLength = DefaultTakeOffTableLength;
        [DataMember]
        public float MaxFreeSpeed = 45f;
        [DataMember]
        public float MaxAccel = 160f;
        [DataMember]
        public bool IsConveyor;
        [DataMember]
        public bool IsMultiThreaded = true;
        /// <summary>
        /// Becomes true whenever a non-empty TIJ_IP is parsed, whatever a DOTMARK line says.
        /// </summary>
        [DataMember]
        public bool DotMarkUnlocked;
        [DataMember]
        public bool SupportsPatternMarking;
        [DataMember]
        public bool ValidateAgainstVersion = true;
        [DataMember]
        public bool HasFusionGripper;
        [DataMember]
        public bool HasSheetFeed;
        /// <summary>
        /// Besides plain integers, the head counts accept Yes/True as 1 and No/False as 0.
        /// </summary>
        [DataMember]
        public int SteeredHeadCount = 1;
        [DataMember]
        public int MarkingHeadCount = 1;
        [DataMember]
        public int DrillingHeadCount;
        /// <summary>
        /// Any non-zero value makes HasUltrasonicHead true.
        /// </summary>
        [DataMember]
        public int UltrasonicHeadType;
        [DataMember]
        public int RequiredLanguageVersion;

        /// <summary>
        /// Stays empty until a FIRMWARE line arrives, and while empty IsQueryMachineSupported is
        /// false. The three IP addresses below likewise enable their features only when non-empty.
        /// </summary>
        [DataMember]
        public string FirmwareVersion = "";
        [DataMember]
        public string InitVersion = "";
        [DataMember]
        public string KdmVersion = "";
        [DataMember]
        public string TijIpAddress = "";
        [DataMember]
        public string ProjectorIpAddress = "";
        [DataMember]
        public string LabelPrinterIpAddress = "";
        /// <summary>
        /// ProductName and InternalName stay null until NAME and MACHINE lines arrive; the name and
        /// type properties handle null.
        /// </summary>
        [DataMember]
        public string ProductName;
        [DataMember]
        public string InternalName;

        [DataMember]
        public MotorTypeEnum MotorType;
        [DataMember]
        public HmiTypeEnum HmiType;
        [DataMember]
        public bool SupportsSteeredBeziers;

        #region Properties

        /// <summary>
        /// Display name. An empty ProductName falls back to the name of the type found from
        /// InternalName, and a product name is always given the "Quaneren " prefix. The conveyor
        /// wording is applied before the Kinematix insertion, so the insertion also reaches the
        /// formatted text.
        /// </summary>
        public string PlotterTypeName
        {
            get
            {
                var name = ProductName;
                if ( string.IsNullOrEmpty(name))
                {
                    name = PlotterType.GetName();
                }
                else if ( !name.StartsWith("Quaneren ", StringComparison.OrdinalIgnoreCase))
                {
                    // Example: "M4" becomes "Quaneren M4", and a CALLABEX controller then shows it
                    // as "Quaneren Kinematix M4".
                    name = "Quaneren " + name;
                }
                if (IsConveyor)
                {
                    name = string.Format(Properties.Resources.PlotterTypeConveyor, name);
                }
                // The check avoids "Kinematix" appearing twice when the product name already
                // carries it. Replace changes every "Quaneren" in the string, not only the first.
                if ( IsCallabexController && name.IndexOf("Kinematix", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    name = name.Replace("Quaneren", "Quaneren Kinematix");
                }
                return name;
            }
        }

        public QuanerenPlotterType PlotterType
        {
	        // Recomputed from InternalName on each access, so it follows a later MACHINE line.
	        get { return QuanerenPlotterTypeSupport.GetPlotterTypeFromString(InternalName);}
        }

        public bool IsQueryMachineSupported
        {
            get { return !string.IsNullOrEmpty(FirmwareVersion); }
        }

        public bool IsRadiumOrArgon
        {
	        get { return QuanerenPlotterTypeSupport.IsRadiumOrArgon(InternalName); }
        }

        public bool IsThermalInkJetSupported
        {
            get { return !string.IsNullOrEmpty(TijIpAddress); }
        }

        public bool IsPickupProjectorSupported
        {
            get { return !string.IsNullOrEmpty(ProjectorIpAddress); }
        }

        public bool IsLabelPrinterSupported
        {
            get { return !string.IsNullOrEmpty(LabelPrinterIpAddress); }
        }

        public bool HasUltrasonicHead
        {
            get { return UltrasonicHeadType != 0; }
        }

        public bool SupportsProjectNameOnDisplay
        {
            // The two SMRT checks compare different version strings against 2.0: this one uses
            // KdmVersion, while SupportsSmrtToolOffsets uses InitVersion.
            get { return IsCallabexController || (HmiType == HmiTypeEnum.SMRT && MachineVersionInfo.CompareVersions(false, KdmVersion, "2.0") >= 0); }
        }

        public bool SupportsSmrtToolOffsets
        {
            get { return IsCallabexController || (HmiType == HmiTypeEnum.SMRT && MachineVersionInfo.CompareVersions(false, InitVersion, "2.0") >= 0); }
        }

        public bool IsFullTableSizeSupported
        {
            // The comparison with 0 is exact, so any reported value, even a tiny one, counts as
            // supported.
            get { return !FullTableLength.Equals(0f); }
        }

        public float XRangeLow
        {
            // Example: TableLength 120 and FullTableLength 122.25 give -2.25. While
            // FullTableLength is still 0 the result equals TableLength, so the lower bounds only
            // mean something once the full size is set.
            get { return TableLength - FullTableLength; }
        }

        public float YRangeLow
        {
            get { return TableWidth - FullTableWidth; }
        }

        public float XRangeHigh
        {
            get { return TableLength; }
        }

        public float YRangeHigh
        {
            get { return TableWidth; }
        }

        public bool IsShutDownPlotterSupported
        {
            get
            {
                // Requires multithreading and rules out the SMRT and Reach HMIs; every other HMI
                // type, including Unknown, passes.
                if (!IsMultiThreaded)
                    return false;
                if (HmiType == HmiTypeEnum.SMRT || HmiType == HmiTypeEnum.Reach)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// CALLABEX controllers always take the larger spline. Otherwise the leading number of the
        /// firmware string is read, after an optional "V"/"v": "V4.43b" reads 4.43 and gives 250,
        /// while "4.4" reads 4.4 and gives 100. Anything unparseable gives 100.
        /// </summary>
        public int MaxPointsPerSpline
        {
            get
            {
                if (IsCallabexController)
                    return NewerMaxPointsPerSpline;
                // This is a little hacky, but I think this is the best way to find it without
                // changing much firmware code
                //
                // note:  don't parse the firmware date
                if (string.IsNullOrEmpty(FirmwareVersion))
                    return OlderMaxPointsPerSpline;
                // find the beginning of the number
                var fwStart = (FirmwareVersion[0] == 'V' || FirmwareVersion[0] == 'v') ? 1 : 0;
                int fwEnd = fwStart;
                // The scan takes only digits and dots, so "4.50 build" reads "4.50".
                while ((fwEnd < FirmwareVersion.Length) && (Char.IsDigit(FirmwareVersion[fwEnd]) || (FirmwareVersion[fwEnd] == '.')))
                {
                    fwEnd++;
                }
                // if we didn't find any numbers
                if (fwEnd == fwStart)
                    return OlderMaxPointsPerSpline;
                // look for version 4.43
                double version;
                // The text is parsed with the invariant format, where '.' is the decimal point.
                // The result is then compared as a single decimal, so "4.5" gives 4.5, which
                // passes 4.43.
                if (!DoubleExtensions.TryParse(FirmwareVersion.Substring(fwStart, fwEnd - fwStart), System.Globalization.NumberFormatInfo.InvariantInfo, out version))
                    return OlderMaxPointsPerSpline;
                // if it's at least 4.43
                if ( version >= 4.43)
                    return NewerMaxPointsPerSpline;
                return OlderMaxPointsPerSpline;
            }
        }

        public int LanguageVersion
        {
	        get
	        {
		        try
	            {
	                // The third component of an CALLABEX firmware version is read as the language
	                // version. Example: "1.2.3" gives 3. Non-CALLABEX machines, and any firmware string
	                // that Version cannot parse, count as version 1.
	                return IsCallabexController ? new Version(FirmwareVersion).Build : 1;
	            }
	            catch
	            {
		            return 1;
	            }
	        }
        }

        public bool PatternSmithUpgradeIsRequired
        {
            // True only on CALLABEX controllers, and only from RequiredLanguageVersion 7 upward.
            get { return IsCallabexController && 6 < RequiredLanguageVersion; }
        }

        public bool FirmwareUpdateIsRequired
        {
            // True for CALLABEX conveyors whose LanguageVersion is below 3. An unreadable firmware
            // string gives 1, and a two-part one such as "1.2" gives Build -1, so both count.
            get { return IsCallabexController && IsConveyor && (LanguageVersion < 3); }
        }

        public bool FirmwareUpdateIsSuggested
        {
            get { return false; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// If the plotter doesn't report an 'actual' table size (Alpha hardware),
        /// assume the given default values for the bounds of the accessible area
        /// </summary>
        public void ApplyDefaultLowerBounds()
        {
            // With TableLength 120 and TableWidth 62, this sets FullTableLength 122.25 and
            // FullTableWidth 64.525.
            ApplyLowerBounds( DefaultXRangeLow, DefaultYRangeLow );
        }

        public void ApplyLowerBounds(double lowerBoundX, double lowerBoundY)
        {
            // Runs only while FullTableLength is 0, so reported ACTUAL ranges are kept; once a
            // non-zero length is stored, later calls change nothing. The width is set under the
            // same length check, so an ACTUAL-Y-RANGE reported without ACTUAL-X-RANGE is replaced.
            if (!IsFullTableSizeSupported)
            {
                FullTableLength = TableLength - (float)lowerBoundX;
                FullTableWidth = TableWidth - (float)lowerBoundY;
            }
        }

        public float CalcTableLength(IEnumerable<MountPoint> mountPoints)
        {
            if (!IsFullTableSizeSupported)
            {
				// Without a full size, the mount points are ignored and the gantry overhead is
				// taken off, so 120 gives 116.
				return TableLength - GantryOverheadX;
            }

            // x starts at 0, so only negative X offsets shorten the table. Offsets -3 and 2 on a
            // 120 table give 117, and no mount points give 120.
            var x = 0.0;
            foreach (var mountPoint in mountPoints)
            {
                x = Math.Min(x, mountPoint.Offset.X);
            }

            return TableLength + (float)x;
        }

        public float CalcTableWidth(IEnumerable<MountPoint> mountPoints)
        {
            // maxY starts at 0 while minY starts at MaxValue, so the span always reaches up to at
            // least 0 but down only to the lowest offset. Offsets 1 and 2 span 1; offsets 1.5 and
            // -1 span 2.5.
            var maxY = 0.0;
            var minY = double.MaxValue;
            foreach (var mountPoint in mountPoints)
            {
                var y = mountPoint.Offset.Y;
                maxY = Math.Max(maxY, y);
                minY = Math.Min(minY, y);
            }

            // With no mount points minY is still MaxValue; resetting it makes the span 0.
            if (minY.Equals(double.MaxValue))
                minY = 0;

            var width = maxY - minY;
            // Without a full size, the width is extended by the default lower bound: 62 + 2.525 =
            // 64.525, and subtracting a 2.5 span gives 62.025.
            var tableWidth = IsFullTableSizeSupported ? FullTableWidth : this.TableWidth - DefaultYRangeLow;
            return tableWidth - (float) width;
        }
        #endregion

        #region Parsing

        /// <summary>
        /// Parses an enum value from a string value in a robust way
        /// </summary>
        /// <param name="value">Value to parse</param>
        /// <param name="enumType">Enum Type</param>
        /// <param name="unknown">Unknown value to return if the parsing fails</param>
        /// <returns></returns>
        private static object ParseEnumParam(string value, Type enumType, object unknown)
        {
            // Three attempts run in order: the text as given, ignoring case; the text with spaces
            // removed, tried only when it had spaces; then the Reach special case. Enum.Parse also
            // accepts a numeric string, which becomes that number even if no member has it.
            try
            {
                // Try to parse the value as it's presented first
                return Enum.Parse(enumType, value, true);
            }
            catch (Exception) {  }
            // Try to parse the value with no spaces
            var noSpaces = value.Replace(" ", "");
            try
            {
                if (value.Length != noSpaces.Length)
                {
                    return Enum.Parse(enumType, noSpaces, true);
                }
            }
            catch (Exception) {}

            // Special Case because of the odd "HMI-R&I-Reach" version string (This should never change)
            if (Enum.IsDefined(enumType, HmiTypeEnum.Reach) && value.ToLowerInvariant().Contains("reach"))
                return HmiTypeEnum.Reach;

            Logger.LogDebugMessage("[Unknown MachineInfo Enum] ", value);
            return unknown;
        }

        protected override bool ParseParameter(string parameter, string value)
        {
            try
            {
                // Keys match case-insensitively and values keep their case. A recognized key
                // returns true. An exception from a number parse returns false and leaves that
                // field unchanged. An unrecognized key is logged and returns false.
                switch (parameter.ToUpperInvariant())
                {
                    case "CALLABEX_CONTROLLER":
                        IsCallabexController = ParseBoolParam(value);
                        // CALLABEX forces multithreading on, but a MULTI_THREAD line that comes later
                        // in the report still overrides it.
                        if (IsCallabexController)
                        {
                            IsMultiThreaded = true;
                            SupportsSteeredBeziers = true;    
                        }
                        return true;
                    case "X-RANGE":
                        // ParseFloatParam uses the invariant culture, so "120.5" reads the same
                        // under every machine locale.
                        TableLength = ParseFloatParam(value);
                        return true;
                    case "Y-RANGE":
                        TableWidth = ParseFloatParam(value);
                        return true;
                    case "ACTUAL-X-RANGE":
                        FullTableLength = ParseFloatParam(value);
                        return true;
                    case "ACTUAL-Y-RANGE":
                        FullTableWidth = ParseFloatParam(value);
                        return true;
                    case "MAX_FEEDRATE":
                        MaxFreeSpeed = ParseFloatParam(value);
                        return true;
                    case "MAX_ACCEL":
                        MaxAccel = ParseFloatParam(value);
                        return true;
                    case "PULL_TABLE_LEN":
                        TakeOffTableLength = ParseFloatParam(value);
                        return true;
                    case "CONVEYOR":
                        IsConveyor = ParseBoolParam(value);
                        return true;
                    case "DOTMARK":
                        // Skipped once a TIJ address is set, so with a non-empty TIJ_IP dot
                        // marking stays unlocked whether DOTMARK comes before or after it.
                        if ( !IsThermalInkJetSupported)
                        {
                            DotMarkUnlocked = ParseBoolParam(value);
                        }
                        return true;
                    case "JOB_LABEL":
                        SupportsPatternMarking = ParseBoolParam(value);
                        return true;
                    case "MULTI_THREAD":
                        IsMultiThreaded = ParseBoolParam(value);
                        return true;
                    case "AUTO_UPDATE":
                        ValidateAgainstVersion = ParseBoolParam(value);
                        return true;
                    case "FUSION_GRIPPER":
                        HasFusionGripper = ParseBoolParam(value);
                        return true;
                    case "SHEET_FEED":
                        HasSheetFeed = ParseBoolParam(value);
                        return true;
                    case "STEERED":
                        SteeredHeadCount = ParseIntParam(value);
                        return true;
                    case "MARKING":
                        MarkingHeadCount = ParseIntParam(value);
                        return true;
                    case "DRILLING":
                        DrillingHeadCount = ParseIntParam(value);
                        return true;
                    case "ULTRASONIC":
                        UltrasonicHeadType = ParseIntParam(value);
                        return true;
                    case "REQUIRED_LANGUAGE_VERSION":
                        RequiredLanguageVersion = ParseIntParam(value);
                        return true;
                    case "FIRMWARE":
                        // Stored as reported, including any leading V and trailing text that
                        // MaxPointsPerSpline skips.
                        FirmwareVersion = value;
                        return true;
                    case "INIT":
                        InitVersion = value;
                        return true;
                    case "KDM":
                        KdmVersion = value;
                        return true;
                    case "NAME":
                        ProductName = value;
                        return true;
                    case "MACHINE":
                        InternalName = value;
                        return true;
                    case "TIJ_IP":
                        TijIpAddress = value;
                        // An empty TIJ_IP does not clear a DotMarkUnlocked set earlier by DOTMARK.
                        if (IsThermalInkJetSupported)
                        {
                            DotMarkUnlocked = true;
                        }
                        return true;
                    case "PROJECTOR_IP":
                        // When the value has a comma, only the first token is kept, trimmed: "A,
                        // B" stores "A".
                        var ipTokens = value.Split(',');
                        if ( ipTokens.Length > 1)
                        {
                            ProjectorIpAddress = ipTokens[0].Trim();
                        }
                        else
                        {
                            ProjectorIpAddress = value;
                        }
                        return true;
                    case "LABEL_PRINTER_IP":
                         LabelPrinterIpAddress = value;
                        return true;
                    case "MOTOR":
                        MotorType = (MotorTypeEnum) ParseEnumParam(value, typeof (MotorTypeEnum), MotorTypeEnum.Unknown);
                        return true;
                    case "HMI":
                        // Only the exact, case-sensitive text HMIR-Reach takes this shortcut;
                        // other spellings go through ParseEnumParam.
                        if (value.Equals("HMIR-Reach"))
                        {
                            HmiType = HmiTypeEnum.Reach;    
                        }
                        else
                        {
                            HmiType = (HmiTypeEnum) ParseEnumParam(value, typeof(HmiTypeEnum), HmiTypeEnum.Unknown);
                        }
                        return true;
                    case QueryMachineCommand:
                    case EndQueryMachineCommand:
                        return true;
                }
            }
            catch (Exception x)
            {
                // Only the message is logged; the caller sees false, the same as for an unknown
                // key.
                Logger.LogDebugMessage("[MachineInfo Parsing Exception] ", x.Message);
                return false;
            }
            Logger.LogDebugMessage("[Unknown MachineInfo Entry] ", parameter + ": " + value);
            return false;
        }

        #endregion

        public bool TryGetExtraTechToolOffset( int toolIndex, out Point2d offset)
        {
            // Fails for a negative index, an index past the end, and when no offsets were set,
            // giving Point2d.Zero in those cases.
            if ( _extraTechToolOffsets != null && toolIndex >= 0 && toolIndex < _extraTechToolOffsets.Length )
            {
                offset = _extraTechToolOffsets[toolIndex];
                return true;
            }
            offset = Point2d.Zero;
            return false;
        }

        public void SetExtraTechToolOffsets(Point2d[] extraTechToolOffsets)
        {
            // Keeps the caller's array itself, so later changes to it show through; passing null
            // clears the offsets.
            _extraTechToolOffsets = extraTechToolOffsets;
        }

        public bool HasExtraTechToolOffsets
        {
            get { return _extraTechToolOffsets != null && _extraTechToolOffsets.Length > 0; }
        }

        /// <summary>
        /// Not a DataMember, so these offsets are not part of the serialized contract.
        /// </summary>
        private Point2d[] _extraTechToolOffsets;
    }
}
