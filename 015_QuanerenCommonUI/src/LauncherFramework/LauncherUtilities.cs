using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Quaneren.Common.UI.Tools;
using Quaneren.Presentation.Core;

namespace Quaneren.Common.UI.LauncherFramework
{
    /// <summary>
    /// What the launchers and the applications they start share: the process id argument of a
    /// restart, handing files to a running instance, and the splash theme of the saved settings.
    /// </summary>
    public static class LauncherUtilities
    {
        /// <summary>
        /// Names the process that asked for a new instance, e.g. "/pid:4120".
        /// </summary>
        public const string ProcessIdArgument = "/pid:";

        /// <summary>
        /// Given with the process id when the new instance is to start only once that process has
        /// exited.
        /// </summary>
        public const string WaitForShutdownArgument = "/waitForShutdown";

        private const int PollMilliseconds = 100;

        private static string[] LaunchArguments => Environment.GetCommandLineArgs().Skip(1).ToArray();

        /// <summary>
        /// The arguments that tell a new instance which process asked for it.
        /// </summary>
        public static string GetProcessIdArgument(bool waitForShutdown)
        {
            var argument = ProcessIdArgument + Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
            return waitForShutdown ? argument + " " + WaitForShutdownArgument : argument;
        }

        /// <summary>
        /// Returns -1 when no argument names a process id, or when it holds no integer.
        /// </summary>
        public static int GetProcessIdFromArguments(string[] args)
        {
            var argument = args.FirstOrDefault(a => a.StartsWith(ProcessIdArgument, StringComparison.OrdinalIgnoreCase));
            if (argument == null)
            {
                return -1;
            }

            return int.TryParse(argument.Substring(ProcessIdArgument.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out var processId)
                ? processId
                : -1;
        }

        /// <summary>
        /// Other launchers with this name that are running are left up to timeout milliseconds to
        /// finish, or until the application they start shows its main window. Returns whether other
        /// launchers were running.
        /// </summary>
        public static bool HasOtherLaunchers(string launcherProcessName, string processName, int timeout)
        {
            var currentId = Process.GetCurrentProcess().Id;
            if (!Process.GetProcessesByName(launcherProcessName).Any(p => p.Id != currentId))
            {
                return false;
            }

            var stopwatch = Stopwatch.StartNew();
            while (stopwatch.ElapsedMilliseconds < timeout &&
                   Process.GetProcessesByName(launcherProcessName).Any(p => p.Id != currentId) &&
                   !Process.GetProcessesByName(processName).Any(p => p.MainWindowHandle != IntPtr.Zero))
            {
                System.Threading.Thread.Sleep(PollMilliseconds);
            }
            return true;
        }

        /// <summary>
        /// Hands the launch arguments (files and switches) to a running instance, the one with the
        /// given process id or else the first one with this name, over its pipe
        /// "pipeName+processId": one message of the arguments (<see cref="GetOpenFilesMessage"/>),
        /// two bytes of length (high byte first) and the UTF-16 text. The running instance is brought to the front and
        /// this application shuts down. A launch that names a process id asks for a new instance,
        /// so nothing is handed on; nor when no instance runs or its pipe does not answer.
        /// </summary>
        public static bool OpenIntoCurrentInstance(Application application, string processName, string pipeName, int pipeConnectionTimeout, int processId = -1)
        {
            var arguments = LaunchArguments;
            if (GetProcessIdFromArguments(arguments) != -1)
            {
                return false;
            }

            try
            {
                var process = processId != -1
                    ? Process.GetProcessById(processId)
                    : Process.GetProcessesByName(processName).FirstOrDefault(p => p.Id != Process.GetCurrentProcess().Id);
                if (process == null)
                {
                    return false;
                }

                if (arguments.Length > 0)
                {
                    using (var pipe = new NamedPipeClientStream(".", pipeName + "+" + process.Id.ToString(CultureInfo.InvariantCulture), PipeDirection.Out))
                    {
                        pipe.Connect(pipeConnectionTimeout);
                        var bytes = new UnicodeEncoding().GetBytes(GetOpenFilesMessage(arguments));
                        var length = Math.Min(bytes.Length, ushort.MaxValue);
                        pipe.WriteByte((byte)(length / 256));
                        pipe.WriteByte((byte)(length & 255));
                        pipe.Write(bytes, 0, length);
                        pipe.Flush();
                    }
                }

                ProcessHelper.BringToFront(process.Id);
            }
            catch (Exception)
            {
                return false;
            }

            application.Shutdown();
            return true;
        }

        /// <summary>
        /// The arguments joined by '|' as the running instance reads them: an existing file is
        /// given by its full path, since that instance resolves names in its own folder.
        /// </summary>
        public static string GetOpenFilesMessage(string[] arguments)
        {
            return string.Join("|", arguments.Select(a => File.Exists(a) ? Path.GetFullPath(a) : a));
        }

        /// <summary>
        /// When the launch asks to wait for the process that started it (a restart), returns once
        /// that process, an instance of processName, has exited.
        /// </summary>
        public static void WaitForShutdown(string processName)
        {
            var arguments = LaunchArguments;
            if (!arguments.Any(a => string.Equals(a, WaitForShutdownArgument, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            var processId = GetProcessIdFromArguments(arguments);
            try
            {
                var process = Process.GetProcessById(processId);
                if (string.Equals(process.ProcessName, processName, StringComparison.OrdinalIgnoreCase))
                {
                    process.WaitForExit();
                }
            }
            catch (ArgumentException)
            {
                // The process has exited already.
            }
        }

        /// <summary>
        /// The running instance that a launch with these arguments goes to (handed the files or
        /// brought to the front): the first of the processes that is not this one. A restart names
        /// the instance that asked for it ("/pid:N"), which is ending, and asks for a new instance:
        /// it goes to none, so the new instance starts (once N has ended when "/waitForShutdown" is
        /// given too) and closes N when it shows.
        /// </summary>
        public static Process GetCurrentInstance(string[] arguments, IEnumerable<Process> processes)
        {
            if (GetProcessIdFromArguments(arguments) != -1)
            {
                return null;
            }

            var currentId = Process.GetCurrentProcess().Id;
            return processes.FirstOrDefault(p => p.Id != currentId);
        }

        /// <summary>
        /// When another instance with this name runs and this launch is no restart, brings it to the
        /// front and shuts this application down.
        /// </summary>
        public static bool TryFocusCurrentInstance(Application application, string processName)
        {
            var process = GetCurrentInstance(LaunchArguments, Process.GetProcessesByName(processName));
            if (process == null)
            {
                return false;
            }

            try
            {
                ProcessHelper.BringToFront(process.Id);
            }
            catch (Exception)
            {
                return false;
            }

            application.Shutdown();
            return true;
        }

        /// <summary>
        /// Applies the theme chosen in the user settings file (its SelectedThemeIndex, else the
        /// first theme) and tells whether it is light or dark.
        /// </summary>
        public static SplashTheme GetSplashTheme(string userSettingsPath)
        {
            var index = -1;
            try
            {
                if (File.Exists(userSettingsPath))
                {
                    var element = XDocument.Load(userSettingsPath).Descendants(UiSettingsXml.Constants.V0001.SelectedThemeIndex).FirstOrDefault();
                    if (element == null || !int.TryParse(element.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                    {
                        index = -1;
                    }
                }
            }
            catch (Exception)
            {
                index = -1;
            }

            var themes = UniformThemeManager.Themes;
            UniformThemeManager.ChangeApplicationTheme(index >= 0 && index < themes.Count ? themes[index] : themes[0]);
            return UniformThemeManager.IsCurrentlyAppliedThemeLight ? SplashTheme.Light : SplashTheme.Dark;
        }
    }
}
