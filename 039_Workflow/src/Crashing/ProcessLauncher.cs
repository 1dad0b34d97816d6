/*
 * Starts a new instance of the application's assembly with the current process id passed as
 * "/pid:<id>". The new instance can then close the launching process's main window. Open runs in
 * the old process. Close runs in the new one: it reads its own command line, parses the id and
 * asks that process to close. Errors in starting or closing are swallowed.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Workflow.Composition;

namespace Workflow.Crashing
{
    public static class ProcessLauncher
    {
        // Unique Identifier to be used as /pid:
        public static readonly string ProcessIdArgument = "/pid:";

        private static string GetProcessIdArgument()
        {
            // For a current process id of 4120 this gives "/pid:4120".
            return string.Format("{0}{1}", ProcessIdArgument, System.Diagnostics.Process.GetCurrentProcess().Id);
        }

        private static int GetProcessIdFromArguments(string[] args)
        {
            // Only the first argument with the prefix is used, and -1 means no usable id was
            // found.
            string processIdArgument = args.FirstOrDefault(a => a.StartsWith(ProcessIdArgument));
            if (string.IsNullOrWhiteSpace(processIdArgument))
            {
                return -1;
            }

            // "/pid:4120" splits into "/pid" and "4120". An argument with another colon gives more
            // than two parts and is rejected.
            string[] parts = processIdArgument.Split(':');
            if (parts.Length != 2)
            {
                return -1;
            }

            int processId;
            if (!int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out processId))
            {
                // Failed to parse processId
                return -1;
            }

            return processId;
        }

        public static void Open()
        {
            try
            {
                // Generate name
                string manualStartPath =
                    System.IO.Path.Combine(
                        AppDomain.CurrentDomain.BaseDirectory, ApplicationContainer.Default.GetType().Assembly.Location);
                string arguments = GetProcessIdArgument();
                // Path.Combine returns the assembly location unchanged when it is rooted, so the
                // base directory only matters for a relative location.
                System.Diagnostics.Process.Start(manualStartPath, arguments);
            }
            catch
            {
                // ignored
            }
        }

        public static void Close()
        {
            string[] args = Environment.GetCommandLineArgs();
            // Entry 0 is the program itself, so fewer than two entries means no arguments were
            // passed.
            if (args.Length < 2)
            {
                return;
            }

            int processId = GetProcessIdFromArguments(args);
            if (processId == -1)
            {
                return;
            }

            // Close
            try
            {
                Process process = System.Diagnostics.Process.GetProcessById(processId);
                // CloseMainWindow sends a close request to the window rather than ending the
                // process. A process without a main window is left running.
                process.CloseMainWindow();
            }
            catch
            {
                // ignored
            }
        }
    }
}
