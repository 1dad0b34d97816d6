using System.Diagnostics;
using System.IO;
using Quaneren.Common.UI.LauncherFramework;
using Xunit;

namespace Quaneren.Tests.CommonUI
{
    /// <summary>
    /// The launchers' choice (021 App.OnStartup, 023 through TryFocusCurrentInstance) between the
    /// instance already running and a new one, with the running instance a real process.
    /// </summary>
    public class LauncherRestartTests
    {
        private static Process StartRunningInstance()
        {
            return Process.Start(new ProcessStartInfo("sleep", "30") { UseShellExecute = false });
        }

        [Fact]
        public void RestartLaunchStartsNewInstanceWhileTheOldOneRuns()
        {
            var running = StartRunningInstance();
            try
            {
                // The arguments the crash handler and the preferences restart give the launcher
                // (ProcessLauncher.Open), with and without waiting for the old instance.
                foreach (var waitForShutdown in new[] { false, true })
                {
                    var arguments = LauncherUtilities.GetProcessIdArgument(waitForShutdown).Split(' ');
                    Assert.Null(LauncherUtilities.GetCurrentInstance(arguments, new[] { running }));
                }
            }
            finally
            {
                running.Kill();
            }
        }

        [Fact]
        public void PlainLaunchGoesToTheRunningInstanceNeverToItself()
        {
            var running = StartRunningInstance();
            try
            {
                var processes = new[] { Process.GetCurrentProcess(), running };
                Assert.Equal(running.Id, LauncherUtilities.GetCurrentInstance(new[] { "project.ps8" }, processes).Id);
                Assert.Null(LauncherUtilities.GetCurrentInstance(new string[0], new[] { Process.GetCurrentProcess() }));
            }
            finally
            {
                running.Kill();
            }
        }

        [Fact]
        public void FilesHandedToTheRunningInstanceCarryFullPaths()
        {
            // The running instance reads the message in its own folder, so a name typed relative
            // to the launcher's folder must arrive as a full path; switches pass unchanged.
            var name = Path.GetRandomFileName() + ".ps8";
            File.WriteAllText(name, string.Empty);
            try
            {
                var message = LauncherUtilities.GetOpenFilesMessage(new[] { "/plot", name });
                Assert.Equal("/plot|" + Path.Combine(Directory.GetCurrentDirectory(), name), message);
            }
            finally
            {
                File.Delete(name);
            }
        }
    }
}
