/*
 * Support page model built on the shared About base. Commands created on first use open the
 * bundled help manual and the release notes PDF that matches the version. An update checker
 * created on first use works from management rights and the application's default settings. A
 * diagnostics object supplies this application's contents for the diagnostics archive.
 */
using Quaneren.Common.UI.About;
using Quaneren.CadShotVision.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Reflection;
using Quaneren.Common.UI.Help;
using Quaneren.Common.UI.Updates;
using Quaneren.CadShotVision.Security;
using Quaneren.CadShotVision.Settings;
using Quaneren.Common.UI.About.Diagnostics;

namespace Quaneren.CadShotVision.Help
{
    public class Support : About
    {
        private RelayCommand _openHelpManualCommand;

        private void OpenHelpManual()
        {
            // The PDF is located by file name relative to Assembly, which comes from the About
            // base.
            ResourceHelper.OpenExternalResource("CadShot Help.pdf", Assembly);
        }

        public RelayCommand OpenHelpManualCommand
        {
            get { return _openHelpManualCommand ?? (_openHelpManualCommand = new RelayCommand(OpenHelpManual)); }
        }

        private RelayCommand _openReleaseNotesCommand;

        private void OpenReleaseNotes()
        {
            var v = AssemblyName.GetAssemblyName(Assembly.Location).Version;
            ResourceHelper.OpenExternalResource(string.Format("CadShot {0}.{1} Release Notes.pdf", v.Major, v.Minor), Assembly);
        }

        public RelayCommand OpenReleaseNotesCommand
        {
            get { return _openReleaseNotesCommand ?? (_openReleaseNotesCommand = new RelayCommand(OpenReleaseNotes)); }
        }

        private CheckForUpdates _checkForUpdates;

        public CheckForUpdates CheckForUpdates
        {
            get
            {
                if (_checkForUpdates == null)
                {
                    // Built once and given the application's default settings instance.
                    _checkForUpdates = new CheckForUpdates(Rights.Management, Settings.Settings.Default);
                }
                return _checkForUpdates;
            }
        }

        /// <summary>
        /// Stores the chosen update query frequency in the application's default settings.
        /// </summary>
        private static void FrequencyChangedEvent(object sender, EventArgs<UpdateQueryFrequency> e)
        {
            Settings.Settings.Default.UpdateQueryFrequency = e.Value;
        }

        /// <summary>
        /// Created when Support is constructed, so every Support instance owns its own diagnostics
        /// object.
        /// </summary>
        public Diagnostics Diagnostics { get; } = new CadShotDiagnostics();
    }
}
