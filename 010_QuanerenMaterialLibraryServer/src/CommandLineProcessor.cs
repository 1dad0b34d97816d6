using System;
using System.Collections.Generic;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Allows for the processing of command line arguments.
    /// - Only the last instance of each parameter type will be processed.
    /// </summary>
    public static class CommandLineProcessor
    {
        /// <summary>
        /// Indicates if the application is starting in verbose mode
        /// </summary>
        public static bool IsVerboseStartup { get; private set; }

        /// <summary>
        /// Indicates if show window has been requested
        /// </summary>
        public static bool IsShowingWindow { get; private set; }

        /// <summary>
        /// Indicates if a crash-restart is allowed
        /// </summary>
        public static bool IsCrashRestartAllowed { get; set; }

        /// <summary>
        /// Keys are exact, case-sensitive matches. Any argument not listed here is ignored,
        /// including a value that follows a switch.
        /// </summary>
        private static readonly Dictionary<string, Action<string>> ArgumentActions = new Dictionary<string, Action<string>>()
        {
            {"-c", ProcessCulture},
            {"-v", ProcessVerboseStartup},
            {"/show", ProcessShowWindow},
            {"-crashrestart", ProcessCrashRestart}
        };

        private static void ProcessCulture(string parameter)
        {
            // A missing or blank culture leaves the stored setting untouched.
            if (string.IsNullOrWhiteSpace(parameter))
            {
                return;
            }
            AppSettings.Default.UiCulture = parameter;
        }

        private static void ProcessVerboseStartup(string parameter)
        {
            IsVerboseStartup = true;
        }

        private static void ProcessShowWindow(string parameter)
        {
            IsShowingWindow = true;
        }

        private static void ProcessCrashRestart(string parameter)
        {
            // If the switch is present, crash-restart is turned off. Any parameter is ignored.
            IsCrashRestartAllowed = false;
        }

        /// <summary>
        /// Processes a list of start-up arguments
        /// </summary>
        /// <param name="arguments">The argument list</param>
        public static void Process(string[] arguments)
        {
            // Each later switch overrides an earlier one of the same kind. A null array throws.
            for (int index = 0; index < arguments.Length; index++)
            {
                var arg = arguments[index];
                if (ArgumentActions.ContainsKey(arg))
                {
                    var valueIndex = index + 1;
                    // The value is the next argument unless that argument is itself a switch. "-c
                    // de-DE -v" passes "de-DE" to -c. "-c -v" passes null.
                    var value = valueIndex < arguments.Length && !ArgumentActions.ContainsKey(arguments[valueIndex]) ? arguments[valueIndex] : null;
                    ArgumentActions[arg].Invoke(value);
                }
            }
        }
    }
}
