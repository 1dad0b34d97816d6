/*
 * Holds the values from a device's user.data file, an INI file whose UserData section records run
 * times, display settings, table and motion types, conveyor advance figures and vacuum level.
 * ReadUserDataFromDevice downloads the file through a CallabexTableController into a local folder
 * and reads it with IniFile.ReadFile. It then passes the sections to ParseIniFileSections, which
 * copies each key that parses into its property.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Quaneren.Core.IO;

namespace Quaneren.Core.CallabexDiscovery
{
    public class UserDataSettings
    {
        /// <summary>
        /// Evaluates to 144000 and is kept when the file has no parsable next_maintenance_time;
        /// ToHours turns it into 40.0.
        /// </summary>
        private const uint NextMaintenanceTimeDefault = 24u * 24u * 250u;
        public const uint RuntimeHoursInTwoYears = 3840u;

        private const string UserDataSectionHeader = "UserData";
        private const string TotalRunTimeKeyName = "total_run_time";
        private const string LifetimeRunTimeKeyName = "lifetime_total_run_time";
        private const string NextMaintenanceTimeKeyName = "next_maintenance_time";
        private const string DisplayUnitsKeyName = "display_units";
        private const string DisplayLanguageKeyName = "display_language";
        private const string TableTypeKeyName = "TableType"; //TableTypes_t
        private const string MotionTypesKeyName = "MotionAxis"; //uint
        private const string ConveyAdvanceCountKeyName = "conveyor_data_num_advances";
        private const string ConveyAdvanceDistanceKeyName = "conveyor_data_total_adv_dist";
        private const string AvgVacuumDuringAdvanceKeyName = "vac_level";

        public uint TotalRunTime { get; set; }
        public uint LifetimeTotalRunTime { get; set; }
        public uint NextMaintenanceTime { get; set; } = NextMaintenanceTimeDefault;
        /// <summary>
        /// Dividing by 3600.0 keeps the fraction, so 5400 gives 1.5 where integer division would
        /// give 1.
        /// </summary>
        public double ToHours(uint timeSeconds) { return (timeSeconds / 3600.0); }
        public DisplayUnits DisplayUnits { get; private set; }
        public DisplayLanguage DisplayLanguage { get; private set; }
        public CallabexDiscoveryConstants.TCallabexTableType TableType { get; private set; }
        public uint MotionTypes { get; private set; }
        public uint ConveyAdvanceCount { get; private set; }
        public double ConveyAdvanceDistance { get; private set; }
        public uint AvgVacuumDuringAdvance { get; private set; }


        /// <summary>
        /// Only sections whose name equals UserData exactly, with case counting, are read. Keys
        /// that are absent or fail to parse leave the property at its current value. If several
        /// UserData sections appear, later ones overwrite earlier values key by key.
        /// </summary>
        public void ParseIniFileSections(IReadOnlyList<IniFileSection> sections)
        {
            foreach (IniFileSection section in sections)
            {
                string sectionName = section.Name;
                if (sectionName == UserDataSectionHeader)
                {
                    if (section.TryGetValueAsUint(TotalRunTimeKeyName, out var uintValue))
                    {
                        TotalRunTime = uintValue;
                    }
                    if (section.TryGetValueAsUint(LifetimeRunTimeKeyName, out uintValue))
                    {
                        LifetimeTotalRunTime = uintValue;
                    }
                    if (section.TryGetValueAsUint(NextMaintenanceTimeKeyName, out uintValue))
                    {
                        NextMaintenanceTime = uintValue;
                    }
                    if (section.TryGetValueAsUint(DisplayLanguageKeyName, out uintValue))
                    {
                        // Enum casts accept any number, so a value with no named member is stored
                        // as it is.
                        DisplayLanguage = (DisplayLanguage)uintValue;
                    }
                    if (section.TryGetValueAsUint(DisplayUnitsKeyName, out uintValue))
                    {
                        DisplayUnits = (DisplayUnits)uintValue;
                    }
                    // TableType is the one key parsed as a signed int before the cast.
                    if (section.TryGetValueAsInt(TableTypeKeyName, out int intValue))
                    {
                        TableType = (CallabexDiscoveryConstants.TCallabexTableType)intValue;
                    }
                    if (section.TryGetValueAsUint(MotionTypesKeyName, out uintValue))
                    {
                        MotionTypes = uintValue;
                    }
                    if (section.TryGetValueAsUint(ConveyAdvanceCountKeyName, out uintValue))
                    {
                        ConveyAdvanceCount = uintValue;
                    }
                    if (section.TryGetValueAsDouble(ConveyAdvanceDistanceKeyName, out double doubleValue))
                    {
                        ConveyAdvanceDistance = doubleValue;
                    }
                    if (section.TryGetValueAsUint(AvgVacuumDuringAdvanceKeyName, out uintValue))
                    {
                        AvgVacuumDuringAdvance = uintValue;
                    }
                }
            }
        }

        public static UserDataSettings ReadUserDataFromDevice(CallabexTableController controller, string folder, CancellationToken? cancellationToken = default)
        {
            var fileSpec = Path.Combine(folder, "user.data");
            // A null controller skips the download and parses whatever user.data is already in the
            // folder; a failed download returns null rather than parsing the local copy.
            if ((controller != null) && !controller.ReadCallabexFileFromDevice(fileSpec, "user.data", cancellationToken))
            {
                return null;
            }
            var userDataSettings = new UserDataSettings();
            var iniSections = IniFile.ReadFile(fileSpec);
            userDataSettings.ParseIniFileSections(iniSections);
            return userDataSettings;
        }
    }
}
