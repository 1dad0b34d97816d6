/*
 * Turns the text replies of a plotting controller's settings and version queries into serializable
 * data-contract objects. QueryControllerSettingsResult receives each parameter name and value
 * through its ParseParameter override. TOOL_DETAILS_* lines go to ParseToolSettings, which splits
 * a space-separated line into a ControllerToolSettingsResult, and scalar lines go to the inherited
 * ParseBoolParam and ParseFloatParam helpers. Callers then read per-tool data by numeric tool
 * index through TryGetToolSettings and TryGetToolOffset, and TrySetToolOffset edits or clears the
 * stored tools in place. QueryControllerVersionResult follows the same ParseParameter pattern for
 * two version strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;

namespace Quaneren.Plotting.Info
{
    #region ControllerToolSettingsResult
    /// <summary>
    /// Motion and placement settings for one tool as parsed from a single controller line. Every
    /// field is a data member, and only the two offsets can change after construction.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [DataContract(Name = "ControllerToolSettings", Namespace = "http://quaneren.com/xml/plotting")]
    public class ControllerToolSettingsResult
    {
        /// <summary>
        /// These two fields are writable, unlike the rest, so TrySetToolOffset can move a stored
        /// tool's offset without building a new object.
        /// </summary>
        [DataMember] public double XOffset;
        [DataMember] public double YOffset;

        [DataMember] public readonly double ThetaAdjustment;
        [DataMember] public readonly int UpDelayMs;
        [DataMember] public readonly int DownDelayMs;
        [DataMember] public readonly double MaxVelocity;
        [DataMember] public readonly double MaxAcceleration;
        [DataMember] public readonly double MaxDeceleration;
        [DataMember] public readonly double MaxThetaVelocity;
        [DataMember] public readonly double MaxThetaAcceleration;
        [DataMember] public readonly double MaxThetaDeceleration;
        [DataMember] public readonly double ReducedAccelerationElementLength;
        /// <summary>
        /// Both arrays stay null when the source line had fewer than 14 fields, and
        /// HasExtendedToolSettings relies on that null as its test.
        /// </summary>
        [DataMember] public readonly double[] AccelerationElementLengthFractions;
        [DataMember] public readonly double[] AccelerationFractions;

        public ControllerToolSettingsResult(double xOffset, double yOffset, double thetaAdjustment, int upDelayMs, int downDelayMs,
                                            double maxVelocity, double maxAcceleration, double maxDeceleration,
                                            double maxThetaVelocity, double maxThetaAcceleration, double maxThetaDeceleration,
                                            double reducedAccelerationElementLength, double[] accelerationElementLengthFractions, double[] accelerationFractions)
        {
            XOffset = xOffset;
            YOffset = yOffset;
            ThetaAdjustment = thetaAdjustment;
            UpDelayMs = upDelayMs;
            DownDelayMs = downDelayMs;
            MaxVelocity = maxVelocity;
            MaxAcceleration = maxAcceleration;
            MaxDeceleration = maxDeceleration;
            MaxThetaVelocity = maxThetaVelocity;
            MaxThetaAcceleration = maxThetaAcceleration;
            MaxThetaDeceleration = maxThetaDeceleration;
            ReducedAccelerationElementLength = reducedAccelerationElementLength;
            AccelerationElementLengthFractions = accelerationElementLengthFractions;
            AccelerationFractions = accelerationFractions;
        }

        /// <summary>
        /// Builds a copy in which each non-null argument replaces the matching field and each null
        /// keeps the current value. For example, With(maxVelocity: 300) changes only MaxVelocity.
        /// Because null means "keep", an array can't be reset to null this way, and kept arrays are
        /// the same array objects as in this instance.
        /// </summary>
        public ControllerToolSettingsResult With(double? xOffset = null, double? yOffset = null,
                                                            double? thetaAdjustment = null,
                                                            int? upDelayMs = null, int? downDelayMs = null,
                                                            double? maxVelocity = null,
                                                            double? maxAcceleration = null,
                                                            double? maxDeceleration = null,
                                                            double? maxThetaVelocity = null,
                                                            double? maxThetaAcceleration = null,
                                                            double? maxThetaDeceleration = null,
                                                            double? reducedAccelerationElementLength = null,
                                                            double[] accelerationElementLengthFractions = null,
                                                            double[] accelerationFractions = null)
        {
            return new ControllerToolSettingsResult(
                xOffset ?? XOffset, yOffset ?? YOffset,
                thetaAdjustment ?? ThetaAdjustment,
                upDelayMs ?? UpDelayMs, downDelayMs ?? DownDelayMs,
                maxVelocity ?? MaxVelocity,
                maxAcceleration ?? MaxAcceleration,
                maxDeceleration ?? MaxDeceleration,
                maxThetaVelocity ?? MaxThetaVelocity,
                maxThetaAcceleration ?? MaxThetaAcceleration,
                maxThetaDeceleration ?? MaxThetaDeceleration,
                reducedAccelerationElementLength ?? ReducedAccelerationElementLength,
                accelerationElementLengthFractions ?? AccelerationElementLengthFractions,
                accelerationFractions ?? AccelerationFractions);
        }

        /// <summary>
        /// Compares two arrays element by element with an absolute tolerance of 1e-6. For example,
        /// [0.5, 0.25] and [0.5000005, 0.25] are equal because 5e-7 &lt; 1e-6, while [0.5] and
        /// [0.5, 0.25] differ by length. Two nulls are equal, and one null is not.
        /// </summary>
        private static bool AllEqual(double[] array1, double[] array2)
        {
            if (array1 == null && array2 == null)
                return true;
            if (array1 == null || array2 == null)
                return false;
            if (array1.Length != array2.Length)
                return false;
            // Any pair differing by 1e-6 or more makes the arrays unequal, and two empty arrays
            // compare equal.
            return !array1.Where((t, i) => Math.Abs(t - array2[i]) >= 1e-6).Any();
        }

        /// <summary>
        /// Value equality with the same absolute 1e-6 tolerance on every double and on array
        /// elements, while the two delays must match exactly. Any object that is not a
        /// ControllerToolSettingsResult, including null, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ControllerToolSettingsResult other = obj as ControllerToolSettingsResult;
            if (other != null)
                return Math.Abs(XOffset - other.XOffset) < 1e-6 &&
                    Math.Abs(YOffset - other.YOffset) < 1e-6 &&
                    Math.Abs(ThetaAdjustment - other.ThetaAdjustment) < 1e-6 &&
                    UpDelayMs == other.UpDelayMs &&
                    DownDelayMs == other.DownDelayMs &&
                    Math.Abs(MaxVelocity - other.MaxVelocity) < 1e-6 &&
                    Math.Abs(MaxAcceleration - other.MaxAcceleration) < 1e-6 &&
                    Math.Abs(MaxDeceleration - other.MaxDeceleration) < 1e-6 &&
                    Math.Abs(MaxThetaVelocity - other.MaxThetaVelocity) < 1e-6 &&
                    Math.Abs(MaxThetaAcceleration - other.MaxThetaAcceleration) < 1e-6 &&
                    Math.Abs(MaxThetaDeceleration - other.MaxThetaDeceleration) < 1e-6 &&
                    Math.Abs(ReducedAccelerationElementLength - other.ReducedAccelerationElementLength) < 1e-6 &&
                    AllEqual(AccelerationElementLengthFractions, other.AccelerationElementLengthFractions) &&
                    AllEqual(AccelerationFractions, other.AccelerationFractions);
            return false;
        }

        public override int GetHashCode()
        {
            // XORs each field's hash. The arrays contribute the hash of the array object itself,
            // and a null array contributes 0.
            return XOffset.GetHashCode() ^ YOffset.GetHashCode() ^
                         ThetaAdjustment.GetHashCode() ^
                         UpDelayMs.GetHashCode() ^
                         DownDelayMs.GetHashCode() ^
                         MaxVelocity.GetHashCode() ^
                         MaxAcceleration.GetHashCode() ^
                         MaxDeceleration.GetHashCode() ^
                         MaxThetaVelocity.GetHashCode() ^
                         MaxThetaAcceleration.GetHashCode() ^
                         MaxThetaDeceleration.GetHashCode() ^
                         ReducedAccelerationElementLength.GetHashCode() ^
                         (AccelerationElementLengthFractions?.GetHashCode() ?? 0) ^
                         (AccelerationFractions?.GetHashCode() ?? 0);
        }
    }
    #endregion

    #region QueryControllerSettingsResult
    /// <summary>
    /// Holds everything the controller reports for the settings query: one optional tool record per
    /// tool kind, plus fillet, resolution, drill and constant-velocity distances.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [DataContract(Name = "ControllerSettings", Namespace = "http://quaneren.com/xml/plotting")]
    public class QueryControllerSettingsResult : QueryResultBase
    {
        public const string QueryCommand = "QUERY_CONTROLLER_SETTINGS";
        public const string EndQueryCommand = "END_QUERY_CONTROLLER_SETTINGS";
        public const string QuerySettingsNotSupported = "'query_controller_settings' not found";

        #region Properties
        /// <summary>
        /// There is one slot per tool kind, and each stays null until its TOOL_DETAILS line parses.
        /// A failed parse also resets the slot to null, because ParseToolSettings receives the
        /// field itself as its out argument and clears it first.
        /// </summary>
        [DataMember(Name = "FreeTool")]
        private ControllerToolSettingsResult _freeTool;

        [DataMember(Name = "Mark")]
        private ControllerToolSettingsResult _markTool;

        [DataMember(Name = "Steered1")]
        private ControllerToolSettingsResult _steered1Tool;

        [DataMember(Name = "Steered2")]
        private ControllerToolSettingsResult _steered2Tool;

        [DataMember(Name = "Drill")]
        private ControllerToolSettingsResult _drillTool;

        [DataMember(Name = "Conveyor")]
        private ControllerToolSettingsResult _conveyorTool;

        /// <summary>
        /// These scalars keep their false or 0 defaults when the controller does not send the
        /// matching parameter.
        /// </summary>
        [DataMember(Name = "EnableFillets")]
        private bool _enableFillets = false;

        [DataMember(Name = "FilletCloseness")]
        private double _filletCloseness = 0;

        [DataMember(Name = "FilletMinRadius")]
        private double _filletMinRadius = 0;

        /// <summary>
        /// Stores the reciprocal of the XY_RESOLUTION value rather than the value itself; see
        /// ParseParameter.
        /// </summary>
        [DataMember(Name = "LinearPulseDistance")]
        private double _linearPulseDistance = 0;

        [DataMember(Name = "KeepDrillOnElementDistance")]
        private double _keepDrillOnElementDistance = 0;

        [DataMember(Name = "MinimumConstantVelocityDistance")]
        private double _minimumConstantVelocityDistance = 0;

        public bool EnableFillets => _enableFillets;

        public double FilletCloseness => _filletCloseness;

        public double FilletMinRadius => _filletMinRadius;

        public double LinearPulseDistance => _linearPulseDistance;

        public double KeepDrillOnElementDistance => _keepDrillOnElementDistance;

        public double MinimumConstantVelocityDistance => _minimumConstantVelocityDistance;

        public bool HasExtendedToolSettings()
        {
            // Only the free tool is checked, so this assumes TOOL_DETAILS_FREE carried the
            // extended fields whenever any tool did; a missing free tool gives false.
            return _freeTool?.AccelerationFractions != null;
        }

        /// <summary>
        /// Sits below the -1 free-tool index so it does not collide with the -1 to 3 indices used
        /// for the other tools.
        /// </summary>
        public const int ConveyorToolIndex = -2;

        /// <summary>
        /// Maps a tool index to its stored record: -2 is the conveyor, -1 free, 0 mark, 1 and 2 the
        /// steered tools, and 3 the drill. The return value is true only when that slot holds a
        /// parsed record.
        /// </summary>
        public bool TryGetToolSettings(int toolIndex, out ControllerToolSettingsResult tool, bool throwException = true)
        {
            tool = null;
            switch (toolIndex)
            {
                case ConveyorToolIndex:
                    tool = _conveyorTool;
                    break;
                case -1: // free
                    tool = _freeTool;
                    break;
                case 0: // mark
                    tool = _markTool;
                    break;
                case 1: // steered 1
                    tool = _steered1Tool;
                    break;
                case 2: // steered 2
                    tool = _steered2Tool;
                    break;
                case 3: // drill
                    tool = _drillTool;
                    break;
                default:
                    // When throwException is false, an unknown index simply falls through and
                    // returns false with tool null.
                    if (throwException)
                        throw new ArgumentOutOfRangeException(nameof(toolIndex), $"No tool type defined for the given index: {toolIndex}.");
                    break;
            }
            // A known index whose line was never parsed, or failed to parse, also returns false.
            return tool != null;
        }

        /// <summary>
        /// Never throws: an unknown index or missing tool yields Point2d.Zero and false, otherwise
        /// the stored X and Y offsets and true.
        /// </summary>
        public bool TryGetToolOffset(int toolIndex, out Point2d offset)
        {
            ControllerToolSettingsResult setting;
            bool toolOffsetExists = TryGetToolSettings(toolIndex, out setting, false);
            offset = toolOffsetExists ? new Point2d(setting.XOffset, setting.YOffset) : Point2d.Zero;
            return toolOffsetExists;
        }

        /// <summary>
        /// Either clears a tool or updates the offset of a tool that already exists. It returns
        /// false when there was nothing it could act on.
        /// </summary>
        public bool TrySetToolOffset(int toolIndex, Point2d offset)
        {
            // An invalid offset removes the whole tool record for indices 0 to 3, after which
            // TryGetToolSettings reports it missing.
            if (offset.IsInvalid)
            {
                switch (toolIndex)
                {
                    case 0: // mark
                        _markTool = null;
                        return true;
                    case 1: // steered 1
                        _steered1Tool = null;
                        return true;
                    case 2: // steered 2
                        _steered2Tool = null;
                        return true;
                    case 3: // drill
                        _drillTool = null;
                        return true;
                }
                // The free tool, the conveyor and unknown indices can't be cleared this way, so
                // they return false.
                return false;
            }

            ControllerToolSettingsResult setting;
            bool toolOffsetExists = TryGetToolSettings(toolIndex, out setting, false);
            // A valid offset is never used to create a tool; a slot that is still null stays null.
            if (!toolOffsetExists)
                return false;
            // Mutates the stored object in place, so any caller already holding this
            // ControllerToolSettingsResult sees the new offset.
            setting.XOffset = offset.X;
            setting.YOffset = offset.Y;
            return true;
        }
        #endregion

        /// <summary>
        /// Parses a comma-separated list such as "0.25,0.5,0.25" into [0.25, 0.5, 0.25] using
        /// invariant culture. On the first entry that fails, it returns false with an empty array.
        /// </summary>
        private static bool TryParseArray(string value, out double[] array)
        {
            List<double> fractionList = new List<double>();
            string[] fractions = value.Split(new []{','});
            foreach (string fraction in fractions)
            {
                double doubleValue;
                if (!fraction.TryParse(NumberFormatInfo.InvariantInfo, out doubleValue))
                {
                    array = new double[0];
                    return false;
                }
                fractionList.Add(doubleValue);
            }
            array = fractionList.ToArray();
            return true;
        }

        /// <summary>
        /// Reads one TOOL_DETAILS value made of space-separated numbers in fixed order: X offset, Y
        /// offset, theta adjustment, up delay, down delay, max velocity, acceleration and
        /// deceleration, then optionally six extended fields. For example, "1.5 -2 0 100 150 500
        /// 2000 2000" gives offset (1.5, -2), delays 100 and 150, and no extended data.
        /// </summary>
        private bool ParseToolSettings(string value, out ControllerToolSettingsResult toolSettings)
        {
            toolSettings = null;
            if (string.IsNullOrWhiteSpace(value))
                return false;
            // Splits on single spaces, so each number must be separated by exactly one space; a
            // doubled space produces an empty entry that is parsed like any other.
            string[] numbers = value.Split(new []{' '});
            // Fewer than 8 fields rejects the line and leaves the output null.
            if (numbers.Length < 8)
                return false;
            double xOffset;
            if (!numbers[0].TryParse(NumberFormatInfo.InvariantInfo, out xOffset))
                return false;
            double yOffset;
            if (!numbers[1].TryParse(NumberFormatInfo.InvariantInfo, out yOffset))
                return false;
            double thetaAdjustment;
            if (!numbers[2].TryParse(NumberFormatInfo.InvariantInfo, out thetaAdjustment))
                return false;
            int upDelay;
            // The two delays must be integers, so a value such as "100.5" rejects the whole line.
            if (!Int32.TryParse(numbers[3], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out upDelay))
                return false;
            int downDelay;
            if (!Int32.TryParse(numbers[4], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out downDelay))
                return false;
            double maxVelocity;
            if (!numbers[5].TryParse(NumberFormatInfo.InvariantInfo, out maxVelocity))
                return false;
            double maxAcceleration;
            if (!numbers[6].TryParse(NumberFormatInfo.InvariantInfo, out maxAcceleration))
                return false;
            double maxDeceleration;
            if (!numbers[7].TryParse(NumberFormatInfo.InvariantInfo, out maxDeceleration))
                return false;
            // Extended acceleration settings
            double maxThetaVelocity = 0;
            double maxThetaAcceleration = 0;
            double maxThetaDeceleration = 0;
            double reducedAccelerationElementLength = 0;
            double[] accelerationElementLengthFractions = null;
            double[] accelerationFractions = null;
            // The extended fields are read only when there are at least 14 entries. A line with 9
            // to 13 entries keeps the zero and null defaults, and entries past the 14th are
            // ignored.
            if (numbers.Length >= 14)
            {
                if (!numbers[8].TryParse(NumberFormatInfo.InvariantInfo, out maxThetaVelocity))
                    return false;
                if (!numbers[9].TryParse(NumberFormatInfo.InvariantInfo, out maxThetaAcceleration))
                    return false;
                if (!numbers[10].TryParse(NumberFormatInfo.InvariantInfo, out maxThetaDeceleration))
                    return false;
                if (!numbers[11].TryParse(NumberFormatInfo.InvariantInfo, out reducedAccelerationElementLength))
                    return false;
                // Entries 12 and 13 are comma lists, which can't contain spaces because the line
                // was already split on spaces.
                if (!TryParseArray(numbers[12], out accelerationElementLengthFractions))
                    return false;
                if (!TryParseArray(numbers[13], out accelerationFractions))
                    return false;
            }
            toolSettings = new ControllerToolSettingsResult(
                xOffset, yOffset, thetaAdjustment, upDelay, downDelay, maxVelocity, maxAcceleration, maxDeceleration,
                maxThetaVelocity, maxThetaAcceleration, maxThetaDeceleration, reducedAccelerationElementLength,
                accelerationElementLengthFractions, accelerationFractions);
            return true;
        }

        /// <summary>
        /// Handles one parameter and value pair, returning true when the name is recognised and its
        /// value was stored. Unknown names and parsing exceptions return false after a debug log
        /// entry.
        /// </summary>
        protected override bool ParseParameter(string parameter, string value)
        {
            try
            {
                // Names are upper-cased with the invariant culture, so matching ignores case.
                switch (parameter.ToUpperInvariant())
                {
                    #region Controller
                    case "TOOL_DETAILS_FREE":
                        // Passing the field as the out argument means a bad line replaces any
                        // earlier record for this tool with null.
                        return ParseToolSettings(value, out _freeTool);
                    case "TOOL_DETAILS_MARK":
                        return ParseToolSettings(value, out _markTool);
                    case "TOOL_DETAILS_STEERED1":
                        return ParseToolSettings(value, out _steered1Tool);
                    case "TOOL_DETAILS_STEERED2":
                        return ParseToolSettings(value, out _steered2Tool);
                    case "TOOL_DETAILS_DRILL":
                        return ParseToolSettings(value, out _drillTool);
                    case "TOOL_DETAILS_CONVEYOR":
                        return ParseToolSettings(value, out _conveyorTool);
                    case "ENABLE_FILLETS":
                        _enableFillets = ParseBoolParam(value);
                        return true;
                    case "FILLET_CLOSENESS":
                        _filletCloseness = ParseFloatParam(value);
                        return true;
                    case "FILLET_MIN_RADIUS":
                        _filletMinRadius = ParseFloatParam(value);
                        return true;
                    case "XY_RESOLUTION":
                        // The resolution is stored as its absolute reciprocal; for example, 200 or
                        // -200 becomes 0.005. A zero resolution divides to positive infinity
                        // rather than throwing.
                        _linearPulseDistance = Math.Abs(1d / ParseFloatParam(value));
                        return true;
                    case "KEEP_DRILL_ON_DISTANCE":
                        _keepDrillOnElementDistance = ParseFloatParam(value);
                        return true;
                    case "MIN_CV_DISTANCE":
                        _minimumConstantVelocityDistance = ParseFloatParam(value);
                        return true;
                    // The opening and closing command echoes are accepted so they are not reported
                    // as unknown entries.
                    case QueryCommand:
                    case EndQueryCommand:
                        return true;
                    #endregion
                    default:
                        Logger.LogDebugMessage("[Unknown Controller Settings Entry] ", $"{parameter}: {value}");
                        break;
                }
                // Reached only from the default case, so an unrecognised name returns false.
                return false;
            }
            catch (Exception ex)
            {
                // When ParseBoolParam or ParseFloatParam throws, the assignment never runs and the
                // field keeps its earlier value.
                Logger.LogDebugMessage("[Controller Settings Parsing Exception] ", ex.Message);
                return false;
            }
        }
    }
    #endregion

    #region QueryControllerVersionResult
    /// <summary>
    /// Holds the two version strings reported for the version query.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [DataContract(Name = "ControllerVersion", Namespace = "http://quaneren.com/xml/plotting")]
    public class QueryControllerVersionResult : QueryResultBase
    {
        public const string QueryCommand = "QUERY_VERSION";
        public const string EndQueryCommand = "END_QUERY_VERSION";

        /// <summary>
        /// Both strings stay empty when the matching entry is absent from the reply.
        /// </summary>
        [DataMember] public string FirmwareVersion = "";
        [DataMember] public string KdmVersion = "";
        
        protected override bool ParseParameter(string parameter, string value)
        {
            try
            {
                // Matching ignores case, while the values are stored exactly as received, without
                // trimming or parsing.
                switch (parameter.ToUpperInvariant())
                {
                    #region Controller
                    case "FIRMWARE":
                        FirmwareVersion = value;
                        return true;
                    case "KDM":
                        KdmVersion = value;
                        return true;
                    case QueryCommand:
                    case EndQueryCommand:
                        return true;
                    #endregion
                    default:
                        // Unrecognised entries are logged and then return false through the line
                        // after the switch.
                        Logger.LogDebugMessage("[Unknown Controller Version Entry] ", $"{parameter}: {value}");
                        break;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as a failed parameter instead of escaping
                // to the caller.
                Logger.LogDebugMessage("[Controller Version Parsing Exception] ", ex.Message);
                return false;
            }
        }
    }
    #endregion
}
