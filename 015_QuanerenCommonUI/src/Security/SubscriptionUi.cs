/*
 * Runs unlock activation, renewal, upgrade and deactivation requests for the UI, and reports
 * whether this computer can use subscription unlocks. RequestUnlockTask checks for an unlock file
 * and a network, starts a SubscriptionSupport background task and blocks on a modal progress
 * window. When the window closes, DisplayTaskResult turns the task's outcome into a message box,
 * in this order: cancellation, fault, server error code, then HTTP status. The validation methods
 * either run a connection check on a worker task or decode a saved bit mask. Both paths build a
 * bulleted report and show it, and the worker path also logs it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Management;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;

using Quaneren.Common.UI.About;
using Quaneren.Common.UI.Progress;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Security;

namespace Quaneren.Common.UI.Security
{
   [SuppressMessage("ReSharper", "UnusedMember.Local")]
   [SuppressMessage("ReSharper", "UnusedVariable")]
   public static class SubscriptionUi
   {
      /// <summary>
      /// The bullet is used in on-screen validation reports; ValidateComputerForSubscriptions
      /// replaces it with "o" before writing the same text to the log.
      /// </summary>
      private const string Bullet = "•";
      private const string LogTag = "[ValidateSubscriptions]";

      #region Support Functions

      /// <summary>
      /// Shared driver for all server requests. Commands other than key activation need an existing
      /// unlock file, and every command needs an active network card. The caller's thread is
      /// blocked in the progress dialog until the task ends or is cancelled, and then the result is
      /// displayed.
      /// </summary>
      private static void RequestUnlockTask(
         RightsManagementUIBase rights,
         BackgroundCommand command,
         Window owner,
         string requestTitle,
         string progressTitle,
         string commandName,
         string activationKey = null)
      {
         if (command != BackgroundCommand.ActivateUnlockWithKey)
         {
            string unlockContent = rights.UnlockFilePath;
            if (string.IsNullOrEmpty(unlockContent) || !File.Exists(unlockContent))
            {
               UniformMessageBox.ShowError(owner, rights.ReplaceAppTag(SecurityResources.NoUnlockFileForRequestError));
               rights.ReloadUnlock();
               return;
            }
         }

         // This only looks for an active local network card; it cannot tell whether the unlock
         // server is reachable.
         if (!SystemInfo.AnyNetworkInterfaceCardsActive())
         {
            // There is no network available at all.
            UniformMessageBox.ShowError(owner, SecurityResources.NoNetworkError);
            return;
         }

         // Shutdown the background task, if any
         SubscriptionSupport.ShutdownBackgroundTask(false);

         // Launch background task for command
         // Launch progress dialog and go modal...the clock is ticking
         ProgressWindow progressUi = ProgressDialog.Create(owner, progressTitle, TimeSpan.FromSeconds(6));
         ProgressDialog progressDialog = progressUi.ProgressDialog;

         // The worker's timeout is chosen from the current unlock's system validation:
         // RegularTimeout when it needs long verification, otherwise ShortTimeout.
         var bt = new BackgroundUnlockerData
         {
            Rights = rights,
            Command = command,
            TimeoutType = PalmPrintTypes.HasLongVerification(rights.GetUnlock().SystemValidation) ? TimeoutType.RegularTimeout : TimeoutType.ShortTimeout
         };
         // Only key activation carries a key; for other commands ActivationKey is left unset.
         if (command == BackgroundCommand.ActivateUnlockWithKey)
         {
            bt.ActivationKey = activationKey;
         }

         // The dialog's cancel button and the worker share bt.ShutdownToken, so a cancel stops the
         // task. DisplayTaskResult then checks this same token to report the cancellation.
         progressDialog.CancellationToken = bt.ShutdownToken;
         // The same worker delegate is passed for every command; which request it makes travels in
         // bt.Command.
         SubscriptionSupport.StartBackgroundTask(bt, SubscriptionSupport.UnlockRenewalTask);

         progressUi.ShowDialog(bt.BackgroundTask);

         // Task is complete (or cancelled), display result
         DisplayTaskResult(rights, bt, owner, requestTitle, commandName);
      }

      /// <summary>
      /// Overload for a task started elsewhere: it applies the display to SubscriptionSupport's
      /// current background task data instead of a BackgroundUnlockerData the caller holds.
      /// </summary>
      public static void DisplayTaskResult(RightsManagementUIBase rights, Window owner, string requestTitle, string commandName)
      {
         SubscriptionSupport.ApplyBackgroundTask(bt => DisplayTaskResult(rights, bt, owner, requestTitle, commandName));
      }

      /// <summary>
      /// The checks run in order: cancelled, faulted, not completed, server error code, and finally
      /// HTTP status. Result is read only after the task is known to have completed without fault
      /// or cancellation, because reading Result of a faulted or cancelled Task throws.
      /// </summary>
      internal static void DisplayTaskResult(RightsManagementUIBase rights, BackgroundUnlockerData bt, Window owner, string requestTitle, string commandName)
      {
         if (bt.ShutdownToken.IsCancellationRequested || bt.BackgroundTask.IsCanceled)
         {
            // Display cancelled
            UniformMessageBox.ShowInformation(owner, string.Format(SecurityResources.CommandWasCanceled, commandName));
            return;
         }

         if (bt.BackgroundTask.IsFaulted)
         {
            Exception exception = bt.BackgroundTask.Exception;
            // The innermost exception is shown because the task wraps failures in an
            // AggregateException. If no exception object exists, a generic failure message naming
            // the command is used instead.
            exception = exception != null ? Logger.GetInnerMostException(exception) : new Exception(string.Format(SecurityResources.CommandUnknownFailure, commandName));

            UniformMessageBox.ShowError(owner, exception.Message);
            return;
         }

         if (!bt.BackgroundTask.IsCompleted)
         {
            UniformMessageBox.ShowError(owner, string.Format(SecurityResources.CommandDidNotCompleteSuccessfully, commandName));
            return;
         }

         // Result pairs an HTTP status (Item1) with a server error code (Item2). A recognized
         // error code wins over the status; a null response falls through to the status switch
         // below.
         string errorCodeResponse = GetErrorCodeResponse(rights, bt.BackgroundTask.Result.Item2);
         if (!string.IsNullOrEmpty(errorCodeResponse))
         {
            UniformMessageBox.ShowError(owner, errorCodeResponse);
            return;
         }

         // The numeric status is kept for the messages that print it (Conflict,
         // InternalServerError) and for the default lookup.
         var statusCode = (int)bt.BackgroundTask.Result.Item1;
         switch (bt.BackgroundTask.Result.Item1)
         {
            case HttpStatusCode.OK:
            {
               if (bt.Command == BackgroundCommand.DeactivateUnlock)
               {
                  UniformMessageBox.ShowInformation(owner, SecurityResources.UnlockSuccessfullyDeactivated);
               }
               else
               {
                  // A 200 response alone does not prove success. The unlock is re-read, and
                  // anything other than Unlocked is reported as an activation error.
                  UnlockStatus status = bt.Rights.GetUnlock();
                  if (status.LoadStatus != PermissionStatus.Unlocked)
                  {
                     UniformMessageBox.ShowError(owner, rights.ReplaceAppTag(SecurityResources.ActivationErrorMessage));
                  }
                  else
                  {
                     // With no end date, a key activation reports "activated" and a renewal or
                     // upgrade reports "updated". With an end date, the same choice is made, and
                     // an already expired date becomes a warning instead of information.
                     if (!status.HasEndDate)
                     {
                        string message = bt.Command == BackgroundCommand.ActivateUnlockWithKey ? SecurityResources.UnlockSuccessfullyActivated : SecurityResources.UnlockSuccessfullyUpdated;
                        UniformMessageBox.ShowInformation(owner, message);
                     }
                     else
                     {
                        if (status.HasSubscriptionExpired)
                        {
                           string format = bt.Command == BackgroundCommand.ActivateUnlockWithKey ? SecurityResources.SubscriptionUnlockSuccessfullyActivatedButExpired : SecurityResources.SubscriptionUnlockSuccessfullyUpdatedButExpired;
                           string endDate = status.GetUnlockEndDateAsText();
                           UniformMessageBox.ShowWarning(owner, string.Format(format, endDate));
                        }
                        else
                        {
                           string format = bt.Command == BackgroundCommand.ActivateUnlockWithKey ? SecurityResources.SubscriptionUnlockSuccessfullyActivated : SecurityResources.SubscriptionUnlockSuccessfullyUpdated;
                           string endDate = status.GetUnlockEndDateAsText();
                           UniformMessageBox.ShowInformation(owner, string.Format(format, endDate));
                        }
                     }
                  }
               }

               break;
            }

            case HttpStatusCode.NoContent:
            {
               // No unlock data in return. There are no updates or upgrades available.
               string message = bt.Command == BackgroundCommand.UpgradeUnlock ? SecurityResources.NoUpgradeAvailable : SecurityResources.NoUpdateAvailable;
               UniformMessageBox.ShowInformation(owner, message);
               break;
            }

            case HttpStatusCode.BadRequest:
               // A bad request is a rejected activation key for key activation; for other commands
               // it is reported as unparseable unlock data.
               if (bt.Command == BackgroundCommand.ActivateUnlockWithKey)
               {
                  UniformMessageBox.ShowError(owner, rights.ReplaceAppTag(SecurityResources.ActivationKeyErrorBadRequest));
               }
               else
               {
                  UniformMessageBox.ShowError(owner, string.Format(SecurityResources.CannotParseUnlockData, commandName));
               }

               break;

            case HttpStatusCode.Unauthorized:
            {
               string message = bt.Command == BackgroundCommand.DeactivateUnlock ? SecurityResources.UnlockDoesNotSupportDeactivation : SecurityResources.UnlockDoesNotSupportRenewal;
               UniformMessageBox.ShowError(owner, message);
               break;
            }

            case HttpStatusCode.Conflict:
            {
               string message = bt.Command == BackgroundCommand.DeactivateUnlock ? SecurityResources.InternalDeactivateError : SecurityResources.InternalUpdateError;
               UniformMessageBox.ShowError(owner, string.Format(message, statusCode));
               break;
            }

            case HttpStatusCode.Gone:
               UniformMessageBox.ShowError(owner, rights.ReplaceAppTag(SecurityResources.UnlockErrorLicenseRevoked));
               break;

            case HttpStatusCode.InternalServerError:
            {
               string message = bt.Command == BackgroundCommand.ActivateUnlockWithKey ? SecurityResources.InternalActivationError : SecurityResources.InternalUpdateError;
               UniformMessageBox.ShowError(owner, string.Format(message, statusCode));
               break;
            }

            case HttpStatusCode.ServiceUnavailable:
            {
               // The server URI is built with an empty path and cut down to scheme and host, so
               // any port or path is dropped from the displayed address. requestTitle must be
               // non-null here because it is lowercased into the message.
               Uri unlockWebSite = SubscriptionSupport.BuildServerPath("", bt.Rights.UnlockHost);
               string address = unlockWebSite.Scheme + Uri.SchemeDelimiter + unlockWebSite.Host;
               UniformMessageBox.ShowError(owner, string.Format(SecurityResources.UnableToConnectToWebsite, address, requestTitle.ToLower()));
               break;
            }

            default:
            {
               // For a status with a known description this gives its text. For a code without one
               // it is empty, and the whole result tuple, status and error code together, is shown
               // instead.
               string exception = HttpWorkerRequest.GetStatusDescription(statusCode);
               if (string.IsNullOrEmpty(exception))
               {
                  exception = bt.BackgroundTask.Result.ToString();
               }

               UniformMessageBox.ShowError(owner, string.Format(SecurityResources.HttpError, exception));
               break;
            }
         }
      }

      /// <summary>
      /// Maps a server error code to a user message; null means "nothing to show", and the caller
      /// then goes on to the HTTP status. Malformed-request codes and generic "exception" or
      /// "unspecified_error" codes return null on purpose so the status decides. Unrecognized codes
      /// are logged and also return null.
      /// </summary>
      private static string GetErrorCodeResponse(RightsManagementUIBase rights, string errorCode)
      {
         if (string.IsNullOrEmpty(errorCode))
         {
            return null;
         }

         switch (errorCode)
         {
            case "product_mismatch":
               return SecurityResources.UnlockErrorWrongProduct;

            case "product_version_mismatch":
               return rights.ReplaceAppTag(SecurityResources.UnlockErrorWrongProductVersion);

            case "software_license_expired":
               return SecurityResources.UnlockErrorLicenseExpired;

            case "software_license_misconfigured":
               return SecurityResources.UnlockErrorLicenseMisconfigured;

            case "software_license_no_seats_available":
               return SecurityResources.UnlockErrorNoSeatsAvailable;

            case "activation_key_invalid":
               return SecurityResources.UnlockErrorActivationKeyInvalid;

            case "unlock_id_invalid":
            case "unlock_invalid":
            case "unlock_not_found":
               return SecurityResources.UnlockErrorLicenseNotFound;

            case "unlock_revoked":
               return rights.ReplaceAppTag(SecurityResources.UnlockErrorLicenseRevoked);

            case "unlock_request_invalid":
            case "activation_key_missing":
            case "unlock_request_missing":
            case "unlock_id_missing":
            case "unlock_missing":
               // The request couldn't even be parsed correctly. This shouldn't happen if the program is correct.
               return null;

            case "exception":
            case "unspecified_error":
               return null;
         }

         Logger.LogNonVolatileErrors(null, "Unknown error code: " + errorCode);
         return null;
      }
      #endregion

      /// <summary>
      /// Entry point for activating with a user-entered key; the key reaches the worker through
      /// BackgroundUnlockerData.
      /// </summary>
      internal static void RequestUnlockWithActivationKey(Window owner, RightsManagementUIBase rights, string activationKey)
      {
         RequestUnlockTask(rights, BackgroundCommand.ActivateUnlockWithKey, owner, SecurityResources.RequestUnlockActivation,
            SecurityResources.ActivationProgress, SecurityResources.UnlockActivationRequest, activationKey);
      }

      internal static void RequestUnlockRenewal(Window owner, RightsManagementUIBase rights)
      {
         BackgroundCommand command;
         string requestTitle;
         string progressTitle;
         string commandName;

         // An unlock loaded with WrongProductVersion is upgraded rather than renewed; every other
         // load status is sent as a renewal.
         if (rights.GetUnlock().LoadStatus == PermissionStatus.WrongProductVersion)
         {
            command = BackgroundCommand.UpgradeUnlock;
            requestTitle = SecurityResources.RequestUnlockUpgrade;
            progressTitle = SecurityResources.UpgradeProgress;
            commandName = SecurityResources.UnlockUpgradeRequest;
         }
         else
         {
            command = BackgroundCommand.RenewUnlock;
            requestTitle = SecurityResources.RequestUnlockRenewal;
            progressTitle = SecurityResources.RenewalProgress;
            commandName = SecurityResources.LicenseRefreshCommandName;
         }

         RequestUnlockTask(rights, command, owner, requestTitle, progressTitle, commandName);
      }

      internal static void RequestUnlockDeactivate(Window owner, RightsManagementUIBase rights)
      {
         // Offline unlocks are removed locally without contacting the server; online ones are
         // deactivated through a server request.
         UnlockStatus unlockStatus = rights.GetUnlock();
         bool offlineUnlock = unlockStatus.IsOfflineUnlock();
         // An offline unlock that has a valid id gets a Yes/No warning; all other cases get a
         // plain confirmation. Any answer but Yes cancels before anything is changed.
         if (offlineUnlock && unlockStatus.HasValidUnlockId)
         {
            // Offline with id that could be auto-updated
            if (UniformMessageBox.ShowWarning(owner, rights.ReplaceAppTag(SecurityResources.RequestDeactivateOfflineWarning),
               MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
               return;
            }
         }
         else
         {
            // Online or offline with no id.
            if (UniformMessageBox.ShowConfirmation(owner, rights.ReplaceAppTag(SecurityResources.RequestDeactivateConfirmation), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
               return;
            }
         }

         // The stored count of automatic update attempts is cleared before both the offline and
         // the online path.
         SubscriptionSupport.ClearAutoUnlockUpdatesAttemptedCountFromDisk(rights);
         if (offlineUnlock)
         {
            string unlockFilename = rights.UnlockFilePath;

            // Deleting the unlock file and then reloading is the whole offline deactivation; no
            // network check or progress dialog is involved.
            FileUtilities.DeleteFileAndWait(unlockFilename);

            rights.ReloadUnlock();
         }
         else
         {
            const BackgroundCommand command = BackgroundCommand.DeactivateUnlock;
            string requestTitle = SecurityResources.RequestUnlockDeactivation;
            string progressTitle = SecurityResources.DeactivationProgress;
            string commandName = SecurityResources.UnlockDeactivationRequest;

            RequestUnlockTask(rights, command, owner, requestTitle, progressTitle, commandName);
         }
      }

      #region Subscription Domain Validation
      /// <summary>
      /// Each message ends with '\n', so the finished report has one entry per line.
      /// </summary>
      private static void AppendMessageNoBullet(StringBuilder msgbuf, string message)
      {
         msgbuf.Append(message);
         msgbuf.Append('\n');
      }

      private static void AppendMessage(StringBuilder msgbuf, string message)
      {
         msgbuf.Append(Bullet);
         msgbuf.Append(' ');
         AppendMessageNoBullet(msgbuf, message);
      }

      /// <summary>
      /// The first line is a headline with no bullet; bullets follow only for the facts that
      /// explain it. Internet counts as available when the domain is active or the DTS check is
      /// valid. Example: DomainInactive, DtsValid, site unreachable gives internetAvailable true
      /// and the "does not support" headline. The DTS and domain switches add nothing, and one
      /// bullet says renewal is disabled, shown as a warning.
      /// </summary>
      private static string DisplaySubscriptionValidation(Window owner, SubscriptionSupport.DomainType domainAcitive, SubscriptionSupport.InternetType dtsResponse, bool unlockSiteReachable)
      {
         var msgbuf = new StringBuilder();

         bool internetAvailable = domainAcitive == SubscriptionSupport.DomainType.DomainActive || dtsResponse == SubscriptionSupport.InternetType.DtsValid;
         if (internetAvailable && unlockSiteReachable)
         {
            AppendMessageNoBullet(msgbuf, SecurityResources.SupportsSubscriptionUnlocks);
         }
         else
         {
            AppendMessageNoBullet(msgbuf, SecurityResources.DoesNotSupportSubscriptionUnlocks);
         }

         // Failure bullets appear only when there is no internet; success bullets appear only when
         // the unlock site is also reachable.
         switch (dtsResponse)
         {
            case SubscriptionSupport.InternetType.NoDtServers:
               if (!internetAvailable)
               {
                  AppendMessage(msgbuf, SecurityResources.NoSolbeLioServersSpecified);
               }

               break;

            case SubscriptionSupport.InternetType.NoDtsResponses:
               if (!internetAvailable)
               {
                  AppendMessage(msgbuf, SecurityResources.NoInternetConnection);
               }

               break;

            case SubscriptionSupport.InternetType.DtsValid:
               if (unlockSiteReachable)
               {
                  AppendMessage(msgbuf, SecurityResources.HasInternetConnection);
               }

               break;
         }

         switch (domainAcitive)
         {
            case SubscriptionSupport.DomainType.NoDomain:
               if (!internetAvailable)
               {
                  AppendMessage(msgbuf, SecurityResources.NotAMemberOfADomain);
               }

               break;

            case SubscriptionSupport.DomainType.DomainInactive:
               if (!internetAvailable)
               {
                  AppendMessage(msgbuf, SecurityResources.DnsFailedToRespond);
               }

               break;

            case SubscriptionSupport.DomainType.DomainActive:
               if (unlockSiteReachable)
               {
                  AppendMessage(msgbuf, SecurityResources.MemberOfADomain);
               }

               break;
         }

         // The renewal enabled/disabled bullet is added only when internet is available.
         if (internetAvailable)
         {
            AppendMessage(msgbuf, unlockSiteReachable ? SecurityResources.AutoSubscriptionRenewalEnabled : SecurityResources.AutoSubscriptionRenewalDisabled);
         }

         string msg = msgbuf.ToString();
         if (internetAvailable && unlockSiteReachable)
         {
            UniformMessageBox.ShowInformation(owner, msg);
         }
         else
         {
            UniformMessageBox.ShowWarning(owner, msg);
         }

         // The text is returned so the caller can log exactly what was shown.
         return msg;
      }

      /// <summary>
      /// Decodes a stored validation mask: bit 16 means the unlock site is reachable, and bit 8
      /// means DtsValid. Bits 2 and 4 together mean DomainActive, while bit 2 alone means
      /// DomainInactive. Example: 26 (16+8+2) gives reachable, DtsValid, and 26 &amp; 6 = 2, so
      /// DomainInactive.
      /// </summary>
      public static void DisplaySubscriptionValidation(Window owner, byte systemValidation)
      {
         var domainAcitive = SubscriptionSupport.DomainType.NoDomain;
         // The default is NoDtsResponses, so this path never produces NoDtServers, and the "no
         // servers specified" bullet cannot appear from a mask.
         var dtsResponse = SubscriptionSupport.InternetType.NoDtsResponses;
         bool unlockSiteReachable = (systemValidation & 16) != 0;

         if ((systemValidation & 8) != 0)
         {
            dtsResponse = SubscriptionSupport.InternetType.DtsValid;
         }

         if ((systemValidation & 6) == 6)
         {
            domainAcitive = SubscriptionSupport.DomainType.DomainActive;
         }
         else if ((systemValidation & 2) != 0)
         {
            domainAcitive = SubscriptionSupport.DomainType.DomainInactive;
         }

         DisplaySubscriptionValidation(owner, domainAcitive, dtsResponse, unlockSiteReachable);
      }

      /// <summary>
      ///    Determines validity of the user's subscription status within the specified Domain and the availability of the
      ///    subscription website for on demand software activation and/or licenses modifications.
      /// </summary>
      /// <param name="owner"> Parent UI element. </param>
      /// <param name="rights"> User's licensed software status. </param>
      [SuppressMessage("ReSharper", "BitwiseOperatorOnEnumWithoutFlags")]
      public static void ValidateComputerForSubscriptions(Window owner, RightsManagementBase rights)
      {
         // These locals are written by the worker lambda through the out arguments and read only
         // after the progress dialog returns. success stays false if the task is cancelled before
         // it runs.
         bool success = false;
         var domainActive = SubscriptionSupport.DomainType.NoDomain;
         var dtsResponse = SubscriptionSupport.InternetType.NoDtServers;
         bool unlockSiteReachable = false;

         int timeoutMs = SubscriptionSupport.CalcValidateComputerTimeoutMs(TimeoutType.RegularTimeout);
         ProgressWindow progressUi = ProgressDialog.Create(owner, SecurityResources.ValidationProgress, TimeSpan.FromMilliseconds(timeoutMs));
         ProgressDialog progressDialog = progressUi.ProgressDialog;
         // One token source feeds both StartNew and the connection check, so cancelling before the
         // task starts prevents it from running, and cancelling later is passed to the check.
         progressDialog.CancellationToken = new CancellationTokenSource();

         Task task = Task.Factory.StartNew(
            () =>
            {
               success = SubscriptionSupport.ValidateComputerConnection(
                  TimeoutType.RegularTimeout,
                  rights.UnlockHost,
                  out domainActive,
                  out dtsResponse,
                  out unlockSiteReachable,
                  progressDialog.CancellationToken.Token
               );
            },
            progressDialog.CancellationToken.Token);

         progressUi.ShowDialog(task);

         // Any unsuccessful result without a fault is reported and logged as an operator
         // cancellation, including a check that returns false.
         if (!success && !task.IsFaulted)
         {
            // Operator cancelled request
            var logger = new SecurityLogger(LogTag, rights.UnlockLogFilePath);
            logger.LogEvent(SecurityResources.ValidationCancelled);

            UniformMessageBox.ShowInformation(owner, SecurityResources.ValidationCancelled);
            return;
         }

         // Faults are logged in full to the unlock log, but only the innermost exception's message
         // is shown to the user.
         if (task.IsFaulted)
         {
            var logger = new SecurityLogger(LogTag, rights.UnlockLogFilePath);
            logger.LogException(task.Exception, false);

            Exception exception = Logger.GetInnerMostException(task.Exception);

            UniformMessageBox.ShowError(owner, exception.Message);
            return;
         }

         // Display validation result.
         string validationMessage = DisplaySubscriptionValidation(owner, domainActive, dtsResponse, unlockSiteReachable);

         // Log subscription validation message.
         var slogger = new SecurityLogger(LogTag, rights.UnlockLogFilePath);
         slogger.LogStartOfEvent();

         slogger.LogEvent("DomainType:{0}, InternetType:{1}, UnlockSiteReachable:{2}", domainActive.ToString(), dtsResponse.ToString(), unlockSiteReachable.ToString());

         // Convert UI message into log friendly form.
         string logValidationMessage = validationMessage.Replace(Bullet, "o");

         slogger.LogEvent(SecurityResources.SubscriptionValidationInformation + ":\n" + logValidationMessage);
         slogger.LogEndOfEvent();
      }
      #endregion Subscription Domain Validation
   }
}
