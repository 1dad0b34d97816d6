/*
 * View model for a modal window that offers to launch a plugin that is unlocked or still has trial
 * uses left. Show is the only way to create it: it builds the view model, binds it as the
 * DataContext of a PluginTrialWindow, blocks on ShowDialog, then removes the unlock-status handler
 * that the constructor added. While the window is open, unlock-status changes re-raise the three
 * bound button properties so the visibility and labels follow the current rights. The caller gets
 * true if the launch command ran or the plugin is unlocked once the window closes.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Quaneren.Security;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Common.UI.Progress;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Properties;
using GalaSoft.MvvmLight.Command;

namespace Quaneren.Common.UI.Security
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class PluginTrialDialog : UnlockDialog
    {
        readonly bool _hasTrialsRemaining;
        readonly UnlockableFeature _plugin;
        bool _launchPlugin;

        PluginTrialDialog(RightsManagementUIBase rights, UnlockableFeature plugin, int trialsRemaining)
            : base(rights, plugin, false)
        {
            _plugin = plugin;
            // Only whether any trials are left is kept; with 0, launching depends solely on the
            // plugin becoming unlocked while the window is open.
            _hasTrialsRemaining = trialsRemaining > 0;
            // Show removes this handler after the window closes; otherwise the rights object would
            // keep the dialog reachable through its event.
            Rights.UnlockStatusChanged += Rights_UnlockChanged;
        }

        public Visibility LaunchButtonVisibility => GetVisibility(CanLaunchPlugin());

        public string LaunchPluginButtonContentLabel => _plugin.IsUnlocked(Rights) ? SecurityResources.Launch : SecurityResources.TrialUse;

        public string CancelButtonContentLabel => CanLaunchPlugin() ? Resources.CancelLabel : Resources.CloseLabel;

        /// <summary>
        /// Created lazily once; keepTargetAlive false makes the MvvmLight command hold its target
        /// weakly.
        /// </summary>
        public RelayCommand LaunchPluginCommand => _launchPluginCommand ?? (_launchPluginCommand = new RelayCommand(LaunchPlugin, keepTargetAlive: false));
        private RelayCommand _launchPluginCommand;




        /// <summary>
        /// Sets the flag that Show reads after ShowDialog returns.
        /// </summary>
        void LaunchPlugin()
        {
            _launchPlugin = true;
        }

        bool CanLaunchPlugin()
        {
            return _hasTrialsRemaining || _plugin.IsUnlocked(Rights);
        }

        void Rights_UnlockChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => LaunchButtonVisibility);
            RaisePropertyChanged(() => CancelButtonContentLabel);
            RaisePropertyChanged(() => LaunchPluginButtonContentLabel);
        }

        internal static bool Show(Window owner, RightsManagementUIBase rights, UnlockableFeature plugin, string imageName, int trialsRemaining)
        {
            var dialog = new PluginTrialDialog(rights, plugin, trialsRemaining);
            new PluginTrialWindow
            {
                DataContext = dialog,
                Owner = owner,
                Title = string.Format(SecurityResources.PluginTrialDialogTitle, plugin.Name),
                Icon = BindImageExtension.Get(imageName, 16, 16, dialog) as ImageSource,
            }.ShowDialog();
            dialog.Rights.UnlockStatusChanged -= dialog.Rights_UnlockChanged;
            // Unlocking during the dialog counts as success even when the window was closed with
            // Cancel.
            return dialog._launchPlugin || dialog._plugin.IsUnlocked(rights);
        }
    }
}
