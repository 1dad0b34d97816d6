/*
 * View model for the unlock window, with the Activation content and the window icon it binds to.
 * Show builds the dialog, opens it modally, and after it closes detaches the handler that
 * ContentRendered attached to SubscriptionSupport.BackgroundTaskCompleted. On first render it
 * syncs the unlock with the external component. If a background task is already running and
 * progress display was requested, it shows that task's progress and then its result. When the task
 * completes, the handler moves to the UI dispatcher, cleans up any open progress dialog and tells
 * Activation that the unlock was applied.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using Quaneren.Common.UI.About;
using Quaneren.Common.UI.Progress;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Security;

using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Common.UI.Security
{
   [SuppressMessage("ReSharper", "UnusedMember.Local")]
   [SuppressMessage("ReSharper", "UnusedVariable")]
   [Obfuscation(Exclude = true)]
   public class UnlockDialog : ObservableObject, IServiceProvider
   {
      /// <summary>
      /// Decides whether a background task that is already running when the window renders gets a
      /// progress dialog and a result message.
      /// </summary>
      private readonly bool _displayUpdateProgress;
      private Window _unlockWindow;
      private ProgressWindow _progressDialog;
      protected readonly RightsManagementUIBase Rights;

      protected UnlockDialog(RightsManagementUIBase rights, UnlockableFeature currentPlugin, bool displayUpdateProgress)
      {
         Rights = rights;
         Activation = new Activation(Rights, currentPlugin);
         _displayUpdateProgress = displayUpdateProgress;
      }

      public static void Show(Window owner, RightsManagementUIBase rights, UnlockableFeature currentPlugin = null, Assembly productAssembly = null, AboutProduct aboutProduct = null, bool displayUpdateProgress = false)
      {
         var dialogViewModel = new UnlockDialog(rights, currentPlugin, displayUpdateProgress);

         var unlockWnd = new UnlockWindow
         {
            DataContext = dialogViewModel,
            Owner = owner
         };
         // The window is kept so the progress dialog and the result messages can use it as their
         // owner.
         dialogViewModel._unlockWindow = unlockWnd;
         unlockWnd.ShowDialog();

         // Remove our event handler since the	SubscriptionSupport class, that is non-updatable, will maintain it otherwise, preventing the garbage collector form removing
         // the view model.
         SubscriptionSupport.BackgroundTaskCompleted -= dialogViewModel.SubscriptionSupport_BackgroundTaskCompleted;
      }

      #region Bindable Content
      public ImageSource Icon
      {
         get { return BindImageExtension.Get(Rights.ImageName, 16, 16, this) as ImageSource; }
      }

      public Activation Activation { get; }
      #endregion

      #region Window Control
      public event EventHandler CloseRequested;

      public void OnCloseRequested()
      {
         CloseRequested?.Invoke(this, new EventArgs());
      }
      #endregion

      #region UI Commands
      private RelayCommand _contentRenderedCommand;

      /// <summary>
      /// The command is created on first access and cached, so the window binds to one instance.
      /// </summary>
      public RelayCommand ContentRenderedCommand { get { return _contentRenderedCommand ?? (_contentRenderedCommand = new RelayCommand(ContentRendered, false)); } }

      private void ContentRendered()
      {
         // Update the external or secondary unlock service with what we have locally
         Rights.SynchronizeUnlockWithExternalComponent();

         // Reenable UI following our updating process--the unlock files has been effectively reloaded at this point (e.g. GetActiveUnlock)
         SubscriptionSupport.BackgroundTaskCompleted += SubscriptionSupport_BackgroundTaskCompleted;
         // The handler is attached before this check, so a task that finishes during the progress
         // dialog still refreshes Activation.
         if (SubscriptionSupport.IsBackgroundTaskRunning() && _displayUpdateProgress)
         {
            try
            {
               string requestTitle;
               string progressTitle;
               string commandName;

               if (Rights.GetUnlockStatus() == PermissionStatus.WrongProductVersion)
               {
                  requestTitle = SecurityResources.RequestUnlockUpgrade;
                  progressTitle = SecurityResources.UpgradeProgress;
                  commandName = SecurityResources.UnlockUpgradeRequest;
               }
               else
               {
                  requestTitle = SecurityResources.RequestUnlockRenewal;
                  progressTitle = SecurityResources.RenewalProgress;
                  commandName = SecurityResources.LicenseRefreshCommandName;
               }

               _progressDialog = ProgressDialog.Create(_unlockWindow, progressTitle);
               // The dialog's cancel uses the background task's own token, so cancelling here
               // stops that shared task.
               _progressDialog.ProgressDialog.CancellationToken = SubscriptionSupport.GetBackgroundTaskCancelToken();
               _progressDialog.ShowDialog();

               SubscriptionUi.DisplayTaskResult(Rights, _unlockWindow, requestTitle, commandName);
            }
            catch
            {
            }
            finally
            {
               // Cleared so a later completion event does not clean up a dialog that is already
               // closed.
               _progressDialog = null;
            }
         }
      }
      #endregion UI Commands

      #region Event Handlers
      private void SubscriptionSupport_BackgroundTaskCompleted(object sender, EventArgs e)
      {
         // The completion event is handled on the UI dispatcher because it touches the progress
         // dialog and Activation. Invoke is synchronous, so the handler returns only after this
         // work is done.
         Application.Current.Dispatcher?.Invoke(() =>
         {
            // Remove progress dialog updates during controlled shutdown. Otherwise, we'll likely cause exceptions that can terminate the process,
            // possibly breaking upgrades/renewals.
            _progressDialog?.ProgressDialog.Cleanup();
            Activation?.OnUnlockApplied();
         });
      }
      #endregion

      #region IServiceProvider Members
      /// <summary>
      /// Icon passes this object as the service provider to BindImageExtension.Get, and it supplies
      /// no services.
      /// </summary>
      public object GetService(Type serviceType)
      {
         return null;
      }
      #endregion
   }
}
