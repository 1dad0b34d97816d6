/*
 * Starts the application launcher from the program's base directory with a process-id argument and
 * an optional quoted file name. It also closes the main window of a process whose id appears in
 * this program's own command line, using LauncherUtilities for both.
 */
using System;
using System.Diagnostics;
using System.IO;
using Quaneren.Common.UI.LauncherFramework;
using Quaneren.PatternSmith.Composition;

namespace Quaneren.PatternSmith.Crashing
{
    public static class ProcessLauncher
    {
        public static readonly string VerboseArgument = "/verbose";
        public static readonly string PlotArgument = "/plot";
        public static readonly string OptimizeArgument = "/optimize";
        public static readonly string PlotToFileArgument = "/plottofile";

        public static void Open(string fileName = null, bool waitForShutdown = false)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ApplicationContainer.ApplicationLauncherFile);

            var args = LauncherUtilities.GetProcessIdArgument(waitForShutdown);

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                args += $" \"{fileName}\"";
            }

            Process.Start(path, args);
        }

        public static void Close()
        {
            var args = Environment.GetCommandLineArgs();

            // The first entry is the executable path, so fewer than two entries means no arguments
            // were given.
            if (args.Length < 2)
            {
                return;
            }

            var pid = LauncherUtilities.GetProcessIdFromArguments(args);

            if (pid == -1)
            {
                return;
            }

            // Errors from finding or closing the process, such as it having already exited, are
            // swallowed.
            try
            {
                var process = Process.GetProcessById(pid);

                process.CloseMainWindow();
            }
            catch
            {
                // ignored
            }
        }
    }
}
