namespace Quaneren.Core.Logging
{
    /// <summary>
    /// Holds the name of a log file.
    /// </summary>
    public class LogHelper
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="LogHelper"/> class.
        /// </summary>
        /// <param name="logFileName">The log file name.</param>
        public LogHelper(string logFileName)
        {
            LogFileName = logFileName;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets the log file name.
        /// </summary>
        public string LogFileName { get; }

        #endregion
    }
}
