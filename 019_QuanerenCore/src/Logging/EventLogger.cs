using System;
using System.IO;
using Quaneren.Core.IO;
using Quaneren.Security;

namespace Quaneren.Core.Logging
{
    /// <summary>
    /// An event logger, for logging events such as warnings and exceptions to a log file.
    /// </summary>
    public class EventLogger : SecurityLogger
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="EventLogger"/> class.
        /// </summary>
        /// <param name="logTag">Derived type's logger tag.</param>
        /// <param name="logFileName">Log File name. Default is opinionated depending on installed products and operating system.</param>
        public EventLogger(string logTag, string logFileName) : base(logTag, CreateLogFileName(logFileName))
        {
        }

        #endregion

        #region METHODS

        private static string CreateLogFileName(string logFileName)
        {
            // A bare file name has no directory part and goes to the default log folder, while a
            // name that is only a directory falls back to "unknown.log".
            var directory = FileUtilities.GetDirectoryName(logFileName);
            var name = Path.GetFileName(logFileName);

            if (string.IsNullOrEmpty(directory))
            {
                directory = GetDefaultLogDir();
            }

            if (string.IsNullOrEmpty(name))
            {
                name = "unknown.log";
            }

            return Path.Combine(directory, name);
        }

        private static string GetDefaultLogDir()
        {
            // The application data folder is used only if it already exists; it is never created
            // here.
            return Directory.Exists(Constants.QuanerenCommonApplicationDataPath)
                ? Constants.QuanerenCommonApplicationDataPath
                : Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
        }

        #endregion
    }
}
