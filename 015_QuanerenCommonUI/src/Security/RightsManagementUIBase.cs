/*
 * Adds WPF user interface to the rights-management base: message boxes for guest accounts and
 * unavailable features, loading the unlock file on a background task with a progress window,
 * deciding at startup whether to show the unlock dialog, and gating plugin use through the trial
 * dialog. Subclasses supply the application name, image and feature lists and can override the
 * dialog policy properties. LoadUnlock with an owner is the central step: it runs the base loader
 * on a task and stores the result through SetUnlock, or falls back to the unloaded state.
 * DisplayUnlockDialog may reload, start background update tasks, show the dialog, and finally
 * close the owner when the product cannot be used after the trial.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Presentation.Core;
using Quaneren.Common.UI.Progress;
using Quaneren.Security;

namespace Quaneren.Common.UI.Security
{
    public abstract class RightsManagementUIBase : RightsManagementBase, IUIRightsManagement
    {
        public abstract string ApplicationName { get; }
        public abstract string ImageName { get; }

        public abstract IReadOnlyCollection<DisableableFeature> FeaturesDisabledWhenLocked
        { get; }
        public virtual IReadOnlyCollection<UnlockableFeature> AdditionalFeatures => new List<UnlockableFeature>();
        public virtual bool UsesDirectX => true;
        public virtual bool CheckForUpdates => true;

        public virtual bool AllowHideUnlockDialog => false;

        public virtual bool HideUnlockDialogPreference { get; set; }

        public virtual bool DisplayActivationButtonsIfUnlocked => false;

        /// <summary>
        /// Example: with hiding allowed, SupportsTrialUsage true, IsInTrialPeriod false and
        /// AllowProductUsageAfterTrial false, this returns false, so an expired trial always shows
        /// the dialog.
        /// </summary>
        public bool AllowHideUnlockDialogAfterTrial
        {
            get
            {
                if (!AllowHideUnlockDialog)
                    return false;
                if (SupportsTrialUsage && !IsInTrialPeriod && !AllowProductUsageAfterTrial)
                    return false;
                return true;
            }
        }

        public string ReplaceAppTag(string str)
        {
            return str.Replace("{app}", ApplicationName);
        }

        /// <summary>
        /// Only a guest Windows identity is refused; the error is shown here and the caller just
        /// sees false.
        /// </summary>
        public bool ValidWindowsAccessRights()
        {
            // You can run as a guest and not change any settings, but should not be allowed to save the product. 
            // The guest account has already been used incorrectly to log on depriving those users of valid settings.
            if (!WindowsIdentity.GetCurrent().IsGuest)
                return true;

            UniformMessageBox.ShowError(ReplaceAppTag(SecurityResources.GuestUserAccessRights));
            return false;
        }

        public void NotAvailableDialog(string feature, string message, Window owner = null)
        {
            // The application tag is replaced first, then the feature name fills the message's
            // format placeholder.
            UniformMessageBox.ShowInformation(owner, string.Format(ReplaceAppTag(message), feature));
        }

        /// <summary>
        /// Picks the trial-expired wording only when the unlock is not an application subscription
        /// and the trial has ended.
        /// </summary>
        public void NotAvailableDialog(string feature, Window owner = null)
        {
            // Normally this will not happen because the product is unusable if the trial or subscription is expired.
            // One possibility is when the two week fail safe is triggered before unlocking. Then the first feature tampered with would end up here.
            var message = !GetUnlock().IsApplicationSubscription && HasTrialPeriodExpired ?
                SecurityResources.FeatureNotAvailableTrialExpired : SecurityResources.FeatureNotAvailable;
            NotAvailableDialog(feature, message, owner);
        }

        public void PluginNotAvailableDialog(UnlockableFeature plugin, Window owner = null)
        {
            var message = SecurityResources.PlugInNotAvailable;
            var unlock = GetUnlock();
            // An expired plugin gets a message naming the plugin and the unlock end date instead
            // of the generic text.
            if (unlock.HasPlugInExpired(plugin.PermissionId))
                message = string.Format(SecurityResources.PluginNotAvailableExpired, plugin.Name, unlock.GetUnlockEndDateAsText());
            NotAvailableDialog(plugin.Name, message, owner);
        }

        /// <summary>
        /// No-op by default; subclasses override it.
        /// </summary>
        public virtual void SynchronizeUnlockWithExternalComponent()
        {
        }

        internal void UiResetPalmPrint()
        {
            ResetPalmPrint();
        }

        internal UnlockStatus ApplyUnlockFile(Window owner, string unlockFileName)
        {
            try
            {
                // The new file replaces the current one before loading, so LoadUnlock reads it;
                // any failure in copying, clearing the attempt count or loading leaves the unlock
                // unloaded.
                File.Copy(unlockFileName, UnlockFilePath, overwrite: true);
                // It would be nice to use an enum to reset the values but there would need to be many checks to differentiate between fields.
                SubscriptionSupport.ClearAutoUnlockUpdatesAttemptedCountFromDisk(this);
                // Passing in the owner enables DialogResult to be set on exit of the dialog instead of Close() being called.
                SetUnlock(LoadUnlock(owner, TimeoutType.RegularTimeout, allowUpgrades: false));
            }
            catch
            {
                SetUnlockToUnloaded();
            }
            return GetUnlock();
        }

        protected override UnlockStatus LoadInitialUnlock()
        {
            // Startup load goes through the base overload without an owner window, so no progress
            // window is shown.
            return LoadUnlock(TimeoutType.VeryShortTimeout);
        }

        /// <summary>
        /// Validate unlock without further update validation.
        /// Show progress bar if validation is not completed within 2 seconds.
        /// </summary>
        protected internal UnlockStatus LoadUnlock(Window owner, TimeoutType validationTimeout, bool allowUpgrades, bool showProgressImmediately = false)
        {
            try
            {
                // The progress window timeout always comes from RegularTimeout, whatever
                // validationTimeout the loader gets.
                var timeoutMs = SubscriptionSupport.CalcValidateSubscriptionTimeoutMs(TimeoutType.RegularTimeout);

                var progressWindow = ProgressDialog.Create(owner, SecurityResources.ValidationProgress, TimeSpan.FromMilliseconds(timeoutMs));

                var progressDialog = progressWindow.ProgressDialog;
                // A new token source per call; its token goes to both StartNew and the loader.
                progressDialog.CancellationToken = new CancellationTokenSource();

                var task = Task.Factory.StartNew(
                    function: 
                        () => allowUpgrades ?
                            LoadUnlockWithUpgrade(validationTimeout, progressDialog.CancellationToken.Token) :
                            LoadUnlock(validationTimeout, progressDialog.CancellationToken.Token),
                    cancellationToken: progressDialog.CancellationToken.Token);

                // Without showProgressImmediately the UI thread first waits up to 2000 ms; the
                // progress window appears only if the task is still running and the owner is
                // initialized. Example: a 5 s load with a null owner falls through after 2 s and
                // the unlock becomes unloaded.
                if ((showProgressImmediately || !task.Wait(2000)) && !task.IsCompleted)
                    if (owner != null && owner.IsInitialized)
                        progressWindow.ShowDialog(task);

                // A task still running here, e.g. after the progress window closed early, also
                // ends in the unloaded state.
                if (task.IsCompleted)
                {
                    // Result rethrows a faulted task's exception, which the catch turns into the
                    // unloaded state.
                    SetUnlock(task.Result);
                    return task.Result;
                }
            }
            catch
            {
            }
            SetUnlockToUnloaded();
            return GetUnlock();
        }

        protected virtual void ShowUnlockDialog(Window owner, Assembly productAssembly, bool displayUpdateProgress)
        {
            UnlockDialog.Show(owner, this, productAssembly: productAssembly, displayUpdateProgress: displayUpdateProgress);
        }

        public UnlockDialogResult DisplayUnlockDialog(Window owner, Assembly productAssembly = null, bool forceShow = false)
        {
            // Unlocks with an end date, other than trial unlocks, reload when unlocked with an
            // internet warning or due renewal, or when expired or offline; otherwise a reload
            // happens only in the trial with no unlock applied.
            var unlock = GetUnlock();
            var shouldLoadUnlock = false;
            if (unlock.HasEndDate && unlock.UnlockType != UnlockStatus.TrialPeriod)
            {
                switch (unlock.LoadStatus)
                {
                    case PermissionStatus.Unlocked:
                        if (unlock.InternetConnectionWarning || unlock.DoesSubscriptionNeedRenewal)
                            shouldLoadUnlock = true;
                        break;
                    case PermissionStatus.AppSubscriptionExpired:
                    case PermissionStatus.UnableToConnectToInternet:
                        shouldLoadUnlock = true;
                        break;
                }
            }
            else if (!unlock.IsUnlockApplied() && IsInTrialPeriod)
                shouldLoadUnlock = true;

            // Validate with a longer timeout if there is an internet warning or the subscription needs to be updated.
            var current = shouldLoadUnlock ? 
                LoadUnlock(owner, TimeoutType.ShortTimeout, allowUpgrades: true) : 
                unlock;
            var loadStatus = current.LoadStatus;

            var displayUpdateProgress = false;
            var shouldShowUnlockDialog = true;
            // When an automatic update is due and attempts remain, the unlock's flags decide
            // whether the dialog and progress are shown; the attempt count and time are saved
            // before the task starts, and the completion handler unsubscribes itself.
            if (SubscriptionSupport.UnlockNeedsAutoUpdateCheck(this) && SubscriptionSupport.AreAutoUnlockUpdateAttemptsRemaining(this))
            {
                shouldShowUnlockDialog = current.ShouldUnlockUpdateShowDialog;
                displayUpdateProgress = current.ShouldUnlockUpdateShowProgress;
                SubscriptionSupport.IncrementAutoUnlockUpdatesAttemptedCountToDisk(this);
                SubscriptionSupport.SaveLastAutoUnlockUpdateAttemptToDisk(this, DateTime.UtcNow);
                SubscriptionSupport.BackgroundTaskOwner = owner;
                SubscriptionSupport.BackgroundTaskCompleted += SubscriptionSupport_AutoUnlockUpdateBackgroundTaskCompleted;
                StartBackgroundTask(startTaskImmediately: true);
            }
            else
            {
                // A clean unlock returns here, before both the dialog and the after-trial check.
                if (loadStatus == PermissionStatus.Unlocked)
                {
                    if (!current.InternetConnectionWarning && !current.DoesSubscriptionNeedRenewal)
                        return UnlockDialogResult.DialogNotShown;
                    if (current.DoesSubscriptionNeedRenewal)
                        SubscriptionSupport.SaveLastAutoUnlockUpdateAttemptToDisk(this, DateTime.UtcNow);
                    displayUpdateProgress = current.ShouldUnlockUpdateShowProgress;
                    StartBackgroundTask(startTaskImmediately: true);
                    if (!current.ShouldUnlockUpdateShowDialog)
                        return UnlockDialogResult.DialogNotShown;
                }
                else if (!current.IsUnlockApplied() && IsInTrialPeriod)
                {
                    // Hiding needs no forceShow, the policy and the user preference. Example: 5
                    // days remaining hides the dialog; 1 day remaining and 0 past shows it; 2 days
                    // past hides it again.
                    if (!forceShow && AllowHideUnlockDialogAfterTrial && HideUnlockDialogPreference)
                    {
                        // Allow an extra day if the user works late at night.
                        if (!HasInstallDate || DaysRemainingInTrialPeriod > 1 || DaysPastTrialPeriod > 1) 
                            return UnlockDialogResult.DialogNotShown;
                    }
                }
                else if (loadStatus is PermissionStatus.AppSubscriptionExpired)
                    StartBackgroundTask(startTaskImmediately: true);
                else
                {
                    // Only an unlock with a valid ID starts a background task: always when
                    // offline, and for a wrong product version only if no automatic upgrade was
                    // recorded as tried.
                    if (current.HasValidUnlockId)
                    {
                        if (loadStatus == PermissionStatus.UnableToConnectToInternet)
                        {
                            displayUpdateProgress = true;
                            StartBackgroundTask(startTaskImmediately: true);
                        }
                        else if (loadStatus == PermissionStatus.WrongProductVersion && !SubscriptionSupport.LoadAutoUpgradeTriedFromDisk(this))
                        {
                            displayUpdateProgress = true;
                            StartBackgroundTask(startTaskImmediately: true);
                        }
                    }
                }
            }

            var dialogResult = UnlockDialogResult.DialogNotShown;
            if (shouldShowUnlockDialog)
            {
                ShowUnlockDialog(owner, productAssembly, displayUpdateProgress);
                dialogResult = UnlockDialogResult.DialogShown;
            }

            // Control the app attach trial expiration here since all apps use this dialog.

            if (!AllowProductUsageAfterTrial && !IsInTrialPeriod)
            {
                // Status is read again because the dialog may have applied a new unlock.
                loadStatus = GetUnlockStatus();
                if (loadStatus != PermissionStatus.Unlocked)
                {
                    UniformMessageBox.ShowError(owner, ReplaceAppTag(SecurityResources.ErrorNoAppAfterTrialExiting));
                    // Without an owner the main window is closed; if there is none either, an
                    // InvalidProgramException is thrown.
                    owner ??= Application.Current.MainWindow ?? throw new InvalidProgramException();
                    dialogResult = UnlockDialogResult.OwnerWindowClosed;
                    owner.Close();
                }
            }
            return dialogResult;
        }

        private void SubscriptionSupport_AutoUnlockUpdateBackgroundTaskCompleted(object sender, EventArgs e)
        {
            SubscriptionSupport.BackgroundTaskCompleted -= SubscriptionSupport_AutoUnlockUpdateBackgroundTaskCompleted;
            // Only an HTTP 410 Gone result from the background task leads to a reload and, if
            // still in the trial with no unlock applied, to the dialog.
            if (sender is Task<(System.Net.HttpStatusCode, string)> {Result: (System.Net.HttpStatusCode.Gone, _)})
            {
                var owner = SubscriptionSupport.BackgroundTaskOwner;
                if (owner != null &&
                    !LoadUnlock(owner, TimeoutType.ShortTimeout, allowUpgrades: false).IsUnlockApplied() && IsInTrialPeriod)
                {
                    // Invoke runs the dialog synchronously on the dispatcher thread; with no
                    // dispatcher nothing is shown.
                    Application.Current.Dispatcher?.Invoke(() => {
                        ShowUnlockDialog(owner, productAssembly: null, displayUpdateProgress: false);
                    });
                }
            }
        }

        /// <summary>
        /// BeginInvoke queues the base event on the dispatcher, so subscribers such as
        /// PluginTrialDialog's handler run on the UI thread after current work.
        /// </summary>
        protected override void RaiseUnlockChangedEvent()
        {
            // Refresh after a subscription update.
            Application.Current.Dispatcher?.BeginInvoke(new Action(() => base.RaiseUnlockChangedEvent()));
        }

        /// <summary>
        /// An available plugin returns true with no dialog; a plugin without trial support returns
        /// false. Example: 3 trials left shows the dialog with launch enabled; 0 left still shows
        /// it, but launching then needs an unlock during the dialog; a negative count returns
        /// false.
        /// </summary>
        public bool IsPluginUnlocked(UnlockableFeature plugin, string iconUrl = null, bool showPluginTrialDialog = true)
        {
            if (IsPluginAvailable(plugin.PermissionId))
                return true;
            if (!plugin.SupportsTrialUsages)
                return false;

            var trialsRemaining = RemainingTrialUses(plugin.PermissionId, plugin.MaxTrialUsages);
            if (trialsRemaining >= 0)
            {
                if (showPluginTrialDialog)
                {
                    // The active window becomes the owner; with no active window the dialog has no
                    // owner.
                    var window = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
                    return PluginTrialDialog.Show(window, this, plugin, iconUrl ?? plugin.ImageName, trialsRemaining);
                }

                return trialsRemaining != 0;
            }

            return false;
        }
    }
}
