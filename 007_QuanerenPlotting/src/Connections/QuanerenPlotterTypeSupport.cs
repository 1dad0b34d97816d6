/*
 * Maps QuanerenPlotterType values to display names, short prefixes and the coarser DeviceCategory,
 * and maps free-form machine names back to types. For every type in the switches except Emulator,
 * the output of GetName or GetNamePrefix parses back to the same type through
 * GetPlotterTypeFromString. PlotterTypeToDeviceCategory folds several types into one category, so
 * going to a category and back through DeviceCategoryToPlotterType can lose the variant.
 * GetSupportedPlotterTypes fixes which types, in which order, GetSupportedPlotterNames offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Plotting.Connections;
using Quaneren.Plotting.Properties;

namespace Quaneren.Plotting.Connections
{
    public static class QuanerenPlotterTypeSupport
    {
        /// <summary>
        /// Emulator has a display name here but no prefix in GetNamePrefix, where it falls to "??".
        /// </summary>
        public static string GetName(this QuanerenPlotterType plotterType)
        {
            switch (plotterType)
            {
                case QuanerenPlotterType.QuanerenLegacy:
                    return "Quaneren Legacy";
                case QuanerenPlotterType.QuanerenGeneration3:
                    return "Quaneren Generation 3";
                case QuanerenPlotterType.QuanerenX5:
	                return "Quaneren X5";
				case QuanerenPlotterType.Quaneren7kM3:
					return "Quaneren 7K/M3";
                case QuanerenPlotterType.QuanerenM4:
                    return "Quaneren M4";
                case QuanerenPlotterType.QuanerenM8:
                    return "Quaneren M8";
                case QuanerenPlotterType.QuanerenAdvantage:
                    return "Quaneren Advantage";
                case QuanerenPlotterType.QuanerenCarbon:
                    return "Quaneren Advantage Carbon";
                case QuanerenPlotterType.QuanerenAdvantageRadium:
                    return "Quaneren Advantage Radium";
                case QuanerenPlotterType.QuanerenAdvantageArgon:
                    return "Quaneren Advantage Argon";
				case QuanerenPlotterType.Emulator:
					return "Quaneren Radium/Argon Emulator";
                default:
                    // Unknown and any unlisted value get the localized resource text.
                    return Resources.UnknownPlotterType;
            }
        }

        public static string GetNamePrefix(this QuanerenPlotterType plotterType)
        {
            switch (plotterType)
            {
                case QuanerenPlotterType.QuanerenLegacy:
                    return "CALLABEX";
                case QuanerenPlotterType.QuanerenGeneration3:
                    return "G3";
                case QuanerenPlotterType.QuanerenX5:
                    return "X5";
				case QuanerenPlotterType.Quaneren7kM3:
					return "7K/M3";
                case QuanerenPlotterType.QuanerenM4:
                    return "M4";
                case QuanerenPlotterType.QuanerenM8:
                    return "M8";
                case QuanerenPlotterType.QuanerenAdvantage:
                    return "ADV";
                case QuanerenPlotterType.QuanerenCarbon:
                    return "ADVC";
                case QuanerenPlotterType.QuanerenAdvantageRadium:
                    return "ADVR";
                case QuanerenPlotterType.QuanerenAdvantageArgon:
                    return "ADVA";
                default:
                    return "??";
            }
        }

        /// <summary>
        /// Tests run in order and the first hit wins. The longer prefixes ADVR, ADVA and ADVC are
        /// tested before ADV because each of them also starts with ADV. The model codes M8, M4, M3,
        /// 7K and X5 come before all of these, so "ADVR-M4" gives QuanerenM4. Codes are matched
        /// case-sensitively, with "7k" the one lowercase variant, and the words on the lowercased
        /// copy. Emulator is never returned: its display name contains "Radium" and parses as
        /// QuanerenAdvantageRadium.
        /// </summary>
        public static QuanerenPlotterType GetPlotterTypeFromString(string name)
        {
			// A null or empty name, as when no MACHINE line was parsed, gives Unknown before any
			// Contains call runs.
			if (string.IsNullOrEmpty(name))
				return QuanerenPlotterType.Unknown;
            if (name.Contains("M8"))
                return QuanerenPlotterType.QuanerenM8;
            if (name.Contains("M4"))
                return QuanerenPlotterType.QuanerenM4;
			if (name.Contains("M3") || name.Contains("7K") || name.Contains("7k"))
				return QuanerenPlotterType.Quaneren7kM3;
			if (name.Contains("X5"))
				return QuanerenPlotterType.QuanerenX5;
            var n = name.ToLower();
            if (name.StartsWith("ADVR") || n.Contains("radium"))
                return QuanerenPlotterType.QuanerenAdvantageRadium;
            if (name.StartsWith("ADVA") || n.Contains("argon"))
                return QuanerenPlotterType.QuanerenAdvantageArgon;
            if (name.StartsWith("ADVC") || n.Contains("carbon"))
                return QuanerenPlotterType.QuanerenCarbon;
			if (name.StartsWith("ADV") || n.Contains("advantage"))
                return QuanerenPlotterType.QuanerenAdvantage;
            if (name.StartsWith("CALLABEX") || n.Contains("legacy"))
                return QuanerenPlotterType.QuanerenLegacy;
            if (name.Contains("G3") || n.Contains("generation"))
                return QuanerenPlotterType.QuanerenGeneration3;
            return QuanerenPlotterType.Unknown;
        }

        /// <summary>
        /// Uses the same ADVR/ADVA prefixes and radium/argon words as GetPlotterTypeFromString but
        /// skips its earlier model-code tests, so "M4 Radium" gives true here while the type parse
        /// gives QuanerenM4.
        /// </summary>
        public static bool IsRadiumOrArgon(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            if (name.StartsWith("ADVR") || name.StartsWith("ADVA"))
                return true;
            var n = name.ToLower();
            if (n.Contains("radium") || n.Contains("argon"))
                return true;
            return false;
        }

        /// <summary>
        /// X5 counts as a legacy device and 7K/M3 as Generation 3. The four Advantage variants and
        /// the emulator all map to QuanerenAdvantage. Unknown and unlisted types give
        /// UnknownQuaneren, never Unknown.
        /// </summary>
        public static DeviceCategory PlotterTypeToDeviceCategory(this QuanerenPlotterType plotterType)
        {
            switch (plotterType)
            {
				case QuanerenPlotterType.QuanerenLegacy:
				case QuanerenPlotterType.QuanerenX5:
					return DeviceCategory.QuanerenLegacy;
				case QuanerenPlotterType.QuanerenGeneration3:
				case QuanerenPlotterType.Quaneren7kM3:
					return DeviceCategory.QuanerenGeneration3;
				case QuanerenPlotterType.QuanerenM4:
                    return DeviceCategory.QuanerenM4;
                case QuanerenPlotterType.QuanerenM8:
                    return DeviceCategory.QuanerenM8;
                case QuanerenPlotterType.QuanerenAdvantage:
                case QuanerenPlotterType.QuanerenCarbon:
                case QuanerenPlotterType.QuanerenAdvantageRadium:
                case QuanerenPlotterType.QuanerenAdvantageArgon:
				case QuanerenPlotterType.Emulator:
					return DeviceCategory.QuanerenAdvantage;
                default:
                    return DeviceCategory.UnknownQuaneren;
            }
        }

        /// <summary>
        /// Only the five Quaneren categories have a counterpart, each mapping to its base type, so
        /// QuanerenAdvantage always comes back as plain QuanerenAdvantage and never as a variant.
        /// Gerber, HPGL, UnknownQuaneren and Unknown give Unknown.
        /// </summary>
        public static QuanerenPlotterType DeviceCategoryToPlotterType(this DeviceCategory category)
        {
            switch (category)
            {
                case DeviceCategory.QuanerenLegacy:
                    return QuanerenPlotterType.QuanerenLegacy;
                case DeviceCategory.QuanerenGeneration3:
                    return QuanerenPlotterType.QuanerenGeneration3;
                case DeviceCategory.QuanerenM4:
                    return QuanerenPlotterType.QuanerenM4;
                case DeviceCategory.QuanerenM8:
                    return QuanerenPlotterType.QuanerenM8;
                case DeviceCategory.QuanerenAdvantage:
                    return QuanerenPlotterType.QuanerenAdvantage;
                default:
                    return QuanerenPlotterType.Unknown;
            }
        }

        /// <summary>
        /// True for the five Quaneren categories that map to a plotter type; UnknownQuaneren gives
        /// false.
        /// </summary>
        public static bool IsQuanerenPlotter(this DeviceCategory category)
        {
            return category.DeviceCategoryToPlotterType() != QuanerenPlotterType.Unknown;
        }

        /// <summary>
        /// Legacy, Generation 3 and the emulator are left out. A new list is built on every call,
        /// so a caller may change it without affecting other callers.
        /// </summary>
        public static List<QuanerenPlotterType> GetSupportedPlotterTypes()
        {
            return new List<QuanerenPlotterType>
                       {
							QuanerenPlotterType.QuanerenX5,
							QuanerenPlotterType.Quaneren7kM3,
                           QuanerenPlotterType.QuanerenM4,
                           QuanerenPlotterType.QuanerenM8,
                           QuanerenPlotterType.QuanerenCarbon,
                           QuanerenPlotterType.QuanerenAdvantage,
                           QuanerenPlotterType.QuanerenAdvantageRadium,
                           QuanerenPlotterType.QuanerenAdvantageArgon,
                       };
        }

        public static List<string> GetSupportedPlotterNames()
        {
            // Names come out in the same order as GetSupportedPlotterTypes.
            return GetSupportedPlotterTypes().Select(plotterType => plotterType.GetName()).ToList();
        }
        
    }
}
