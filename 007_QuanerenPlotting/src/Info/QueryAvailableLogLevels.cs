/*
 * Collects the log levels a plotter reports for the get_available_log_levels command into a list
 * that can be serialized as a data contract. ParseParameter handles one parameter and value pair
 * at a time. The echoed command and the end marker are accepted with no effect. A numeric
 * parameter is added as a LogLevel labelled with its value. Anything else is logged and rejected.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Logging;

namespace Quaneren.Plotting.Info
{
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "LogLevel", Namespace = "http://quaneren.com/xml/plotting")]
    public class LogLevel
    {
        /// <summary>
        /// The number parsed from the parameter name; Label holds the value text from the same
        /// pair.
        /// </summary>
        [DataMember]
        public ulong Level;
        [DataMember]
        public string Label;
    }

    [Obfuscation(Exclude = true)]
    [CollectionDataContract(Namespace = "http://quaneren.com/xml/plotting", Name = "LogLevelCollection")]
    public class LogLevelCollection : List<LogLevel>
    { }

    /// <summary>
    /// Holds the parsed response from the plotter after calling GetAvailableLogLevels command
    /// </summary>
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "AvailableLogLevels", Namespace = "http://quaneren.com/xml/plotting")]
    public sealed class QueryAvailableLogLevelsResult : QueryResultBase
    {
        /// <summary>
        /// The inline initializer runs only for normal construction. A deserialized instance gets
        /// this list from the serialized data instead.
        /// </summary>
        [DataMember]
        private LogLevelCollection _logLevels = new LogLevelCollection();

        public const string QueryAvailableLogLevelsCommand = "get_available_log_levels";
        public const string EndQueryAvailableLogLevelsCommand = "END_AVAILABLE_LOG_LEVELS";
        public const string QueryAvailableLogLevelsNotSupported = "'get_available_log_levels' not found";

        #region Firmware Log Levels
        public LogLevelCollection LogLevels => _logLevels;
        #endregion // Firmware Log Levels

        protected override bool ParseParameter(string parameter, string value)
        {
            try
            {
                // Check for expected results
                if (parameter.Equals(QueryAvailableLogLevelsCommand, StringComparison.InvariantCultureIgnoreCase) ||
                    parameter.Equals(EndQueryAvailableLogLevelsCommand, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }

                ulong logLevel;
                // Numbers are parsed in the current culture, and a negative number fails for
                // ulong. For example, parameter "3" with value "Debug" adds Level 3 with Label
                // "Debug". A repeated number is added again rather than merged.
                if (!ulong.TryParse(parameter, out logLevel))
                {
                    Logger.LogDebugMessage("[Unknown Log Level] ", parameter + ": " + value);
                    return false;
                }

                _logLevels.Add(new LogLevel {Level = logLevel, Label = value});
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as the one from a null parameter, is logged and reported as
                // a failed parse.
                Logger.LogDebugMessage("[Log Level Parsing Exception] ", ex.Message);
                return false;
            }
        }
    }
}
