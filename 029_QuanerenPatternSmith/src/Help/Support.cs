/*
 * Backs the support section of the help area. Each help page or document is reached through a
 * RelayCommand that is created on first read and then cached in its field, so later reads return
 * the same instance. Most commands open a fixed web page. The shortcut-keys command picks its page
 * by the current window type, and the release-notes command opens a bundled PDF named from the
 * assembly version through the ribbon manager given at construction. The class also owns the
 * diagnostics collector and lazily creates the update checker.
 */
using System;
using System.Windows;
using System.Reflection;
using Quaneren.Common.UI.About;
using Quaneren.Common.UI.About.Diagnostics;
using Quaneren.Common.UI.CadShotMobile;
using Quaneren.Common.UI.Help;
using Quaneren.Common.UI.Updates;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core.RibbonInterface;
using Quaneren.Presentation.Core.Utilities;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.PatternSmith.Security;
using Quaneren.Vision;
using Exception = System.Exception;

#pragma warning disable CA1822 // Convert to SingleTon
namespace Quaneren.PatternSmith.Help
{
    public class Support : About
    {
        /// <summary>
        /// This constant is also used by the static OpenHelpManual, which needs no instance.
        /// </summary>
        public const string PatternSmithHelpUrl = "https://help.docs-vendor.example/docs/patternsmith-11/";

        /// <summary>
        /// Used only when opening the release-notes resource.
        /// </summary>
        private readonly RibbonManager _ribbonManager;
        private RelayCommand _openHelpManualCommand;
        private RelayCommand _openQuickStartCommand;
        private RelayCommand _openShortcutKeysGuideCommand;
        private RelayCommand _openReleaseNotesCommand;
        /// <summary>
        /// Null until SupportsReleaseNotes is first read; after that it holds the cached answer.
        /// </summary>
        private bool? _supportsReleaseNotes;
        private RelayCommand _cadShotHelpCommand;
        private RelayCommand _cadShotMobileHelpCommand;
        private RelayCommand _hideShotHelpCommand;
        private RelayCommand _printShotHelpCommand;
        private RelayCommand _revolverHelpCommand;
        private RelayCommand _slicerHelpCommand;
        private RelayCommand _templatesHelpCommand;
        private CheckForUpdates _checkForUpdates;

        /// <summary>
        /// A null ribbon manager is rejected at once. The diagnostics collector is created here, so
        /// each Support owns its own one.
        /// </summary>
        public Support(RibbonManager ribbonManager)
        {
            _ribbonManager = ribbonManager ?? throw new ArgumentNullException(nameof(ribbonManager));
            Diagnostics = new PatternSmithDiagnostics();
        }

      public Diagnostics Diagnostics { get; }

        /// <summary>
        /// Static so it can be called without a Support instance; the command below wraps it.
        /// </summary>
        public static void OpenHelpManual()
        {
            OpenWebAddress(PatternSmithHelpUrl);
        }

        public RelayCommand OpenHelpManualCommand
        {
            get { return _openHelpManualCommand ?? (_openHelpManualCommand = new RelayCommand(OpenHelpManual)); }
        }

        private void OpenQuickStart()
        {
            OpenWebAddress("https://help.docs-vendor.example/docs/patternsmith-11-quick-start-guide/");
        }

        public RelayCommand OpenQuickStartCommand
        {
            get { return _openQuickStartCommand ?? (_openQuickStartCommand = new RelayCommand(OpenQuickStart)); }
        }

        private void OpenShortcutKeysGuide()
        {
            // The editor window gets the editor hotkeys page. Any other current window, including
            // none, gets the project-window page.
            if(ApplicationContainer.Default.CurrentWindow is EditorWindow)
                OpenWebAddress("https://help.docs-vendor.example/docs/patternsmith-11/pattern-editor/editor-window-hotkeys");
            else OpenWebAddress("https://help.docs-vendor.example/docs/patternsmith-11/project-window/project-window-hotkeys");
         }

        public RelayCommand OpenShortcutKeysGuideCommand
        {
            get { return _openShortcutKeysGuideCommand ?? (_openShortcutKeysGuideCommand = new RelayCommand(OpenShortcutKeysGuide)); }
        }

        private void OpenReleaseNotes()
        {
            // The version is read from the assembly file on disk. For example, Major 3 and Minor 4
            // give a resource name ending in 3.4 Release Notes.pdf.
            Version version = AssemblyName.GetAssemblyName(Assembly.Location).Version;
            ResourceHelper.OpenExternalResource($"PatternSmith {version.Major}.{version.Minor} Release Notes.pdf", Assembly, _ribbonManager);
        }

        public RelayCommand OpenReleaseNotesCommand
        {
            get { return _openReleaseNotesCommand ?? (_openReleaseNotesCommand = new RelayCommand(OpenReleaseNotes)); }
        }

        /// <summary>
        /// A major version of 0 counts as having no release notes. The answer is computed once from
        /// the assembly file and then reused.
        /// </summary>
        public bool SupportsReleaseNotes
        {
            get
            {
                if (_supportsReleaseNotes.HasValue) return _supportsReleaseNotes.Value;
                
                int major = AssemblyName.GetAssemblyName(Assembly.Location).Version.Major;
                _supportsReleaseNotes = (major != 0);
                return _supportsReleaseNotes.Value;
            }
        }

        /// <summary>
        /// Each of the remaining help methods opens one fixed page and has a matching cached
        /// command.
        /// </summary>
        private void LaunchCadShotHelp()
        {
            OpenWebAddress("https://help.docs-vendor.example/docs/cadshot/");
        }

        public RelayCommand CadShotHelpCommand
        {
            get { return _cadShotHelpCommand ?? (_cadShotHelpCommand = new RelayCommand(LaunchCadShotHelp)); }
        }

        private void LaunchCadShotMobileHelp()
        {
         OpenWebAddress("https://help.docs-vendor.example/docs/cadshot-mobile/");
        }

        public RelayCommand CadShotMobileHelpCommand
        {
            get { return _cadShotMobileHelpCommand ?? (_cadShotMobileHelpCommand = new RelayCommand(LaunchCadShotMobileHelp)); }
        }

        private void LaunchHideShotHelp()
        {
         OpenWebAddress("https://help.docs-vendor.example/docs/hideshot/");
        }

        public RelayCommand HideShotHelpCommand
        {
            get { return _hideShotHelpCommand ?? (_hideShotHelpCommand = new RelayCommand(LaunchHideShotHelp)); }
        }

        private void PrintShotHelp()
        {
         OpenWebAddress("https://help.docs-vendor.example/docs/printshot/");
        }

        public RelayCommand PrintShotHelpCommand
        {
            get { return _printShotHelpCommand ?? (_printShotHelpCommand = new RelayCommand(PrintShotHelp)); }
        }

        private void RevolverHelp()
        {
         OpenWebAddress("https://help.docs-vendor.example/docs/revolver/");
        }

        public RelayCommand RevolverHelpCommand
        {
            get { return _revolverHelpCommand ?? (_revolverHelpCommand = new RelayCommand(RevolverHelp)); }
        }
        private void LaunchSlicerHelp()
        {
         OpenWebAddress("https://help.docs-vendor.example/docs/slicer/");
        }

        public RelayCommand SlicerHelpCommand
        {
            get { return _slicerHelpCommand ?? (_slicerHelpCommand = new RelayCommand(LaunchSlicerHelp)); }
        }

        private void LaunchTemplatesHelp()
        {
         OpenWebAddress("https://help.docs-vendor.example/docs/templates/");
        }

        public RelayCommand TemplatesHelpCommand
        {
            get { return _templatesHelpCommand ?? (_templatesHelpCommand = new RelayCommand(LaunchTemplatesHelp)); }
        }

        /// <summary>
        /// Created on first read with the management rights and the default app settings, then
        /// reused.
        /// </summary>
        public CheckForUpdates CheckForUpdates => _checkForUpdates ?? (_checkForUpdates = new CheckForUpdates(Rights.Management, AppSettings.Default));

   }
}
