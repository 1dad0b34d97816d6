/*
 * Backs an activation and licensing screen: a view model, derived from the About view model, whose
 * bindable properties read the current unlock from a RightsManagementUIBase instance and whose
 * lazily created RelayCommands run the activation actions. The commands open file dialogs, call
 * into the rights object or SubscriptionUi, and then usually call OnUnlockApplied so that bindings
 * refresh and UnlockApplied listeners are notified. When an optional UnlockableFeature is passed,
 * the status text, icon and trial counts describe that plugin instead of the whole application.
 * Static overloads let callers without an instance generate unlock requests or enter a key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Quaneren.Common.UI.About;
using Quaneren.Common.UI.Progress;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Themes;
using Quaneren.Security;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;

namespace Quaneren.Common.UI.Security
{
	/// <summary>
	/// Property getters query the rights object each time instead of caching results, so a
	/// property-change notification is enough for the view to show a new unlock state.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class Activation : About.About, IServiceProvider
	{
		// ReSharper disable once InconsistentNaming
		const string DlgUserFilter = "unlock";

		/// <summary>
		/// The rights object is the single source of unlock, trial and feature state that every
		/// getter and command below reads or changes.
		/// </summary>
		readonly RightsManagementUIBase _rights;
		/// <summary>
		/// Null when the screen describes the whole application; many getters and messages branch
		/// on this to switch to plugin-specific text and icons.
		/// </summary>
		readonly UnlockableFeature _currentPlugin;

		// Returns true if the SystemInfo validated
		//     systemInfo may be swapped out with a different instance of SystemInfo - do not use the old reference
		//
		// Returns false if the SystemInfo couldn't be validated - no unlock request is created
		//
		public delegate bool ValidateSysInfo( ref SystemInfo systemInfo );

		/// <summary>
		/// Each command is built on first access and then cached in its field, so repeated bindings
		/// receive the same instance.
		/// </summary>
		RelayCommand _activateWithKeyCommand;
		RelayCommand _generateUnlockRequestCommand;
		RelayCommand _applyUnlockFileCommand;
		RelayCommand _renewUnlockCommand;
		RelayCommand _deactivateUnlockCommand;
		RelayCommand _validateSystemCommand;
		RelayCommand _retrieveUnlockFileCommand;
		RelayCommand _validateUnlockCommand;

		/// <summary>
		/// Application-level screen: with no plugin, status and description properties report on
		/// the whole product.
		/// </summary>
		public Activation(RightsManagementUIBase rights)
			: this(rights, null)
		{
		}

		public Activation(RightsManagementUIBase rights, UnlockableFeature currentPlugin)
		{
			_rights         = rights;
			_currentPlugin  = currentPlugin;

			// Any unlock change made elsewhere in the rights object refreshes this view model's
			// bindings through RaisePropertiesChanged.
			_rights.UnlockStatusChanged += (_, __) => RaisePropertiesChanged();
			// The status brush is looked up from application resources, so a theme switch must
			// re-notify it or the old theme's brush stays bound.
			UniformThemeManager.CurrentThemeChanged += App_CurrentThemeChanged;
		}

		void App_CurrentThemeChanged( object sender, EventArgs e )
		{
			RaisePropertyChanged( () => UnlockStatusMessageForeground );
		}

		public RightsManagementUIBase Rights => _rights;

		public bool AllowHideUnlockDialog
		{
			get
			{
				// When hiding after the trial is not allowed, the dialog can never be hidden,
				// whatever the unlock state.
				if( !_rights.AllowHideUnlockDialogAfterTrial )
					return false;

				switch( _rights.GetUnlockStatus() )
				{
					case PermissionStatus.Unlocked:
						return true;
				}
				// A trial is no load status of its own; it runs while no unlock is applied.
				return _rights.IsInTrialPeriod;
			}
		}

		/// <summary>
		/// Removes unsupported file name characters from a specified filename (template)
		/// </summary>
		/// <param name="filenameTemplate"></param>
		/// <returns></returns>
		public string CreateUnlockFilename( string filenameTemplate )
		{
			// ReplaceAppTag substitutes the app tag in the template; the only character then
			// stripped is the space.
			string requestFilename  = _rights.ReplaceAppTag( filenameTemplate );
			string finalName        = requestFilename.Replace( " ", "" );

			return finalName;
		}

		public static string CreateRequestFilename( RightsManagementUIBase rights )
		{
			// Same space-stripping as CreateUnlockFilename, applied to the fixed "{app}Unlock"
			// template so static callers can build the default request name.
			string requestFilename  = rights.ReplaceAppTag( "{app}Unlock" );
			string finalName        = requestFilename.Replace( " ", "" );

			return finalName;
		}

		bool IsCurrentPluginLocked()
		{
			// With no plugin there is nothing plugin-specific to be locked, so app-level
			// activation never reports a locked plugin.
			if( _currentPlugin == null )
				return false;

			return !_currentPlugin.IsUnlocked( _rights );
		}

		public bool HasUnlockApplied => _rights.GetUnlock().IsUnlockApplied();

		/// <summary>
		/// The key entry option is hidden once any unlock has been applied.
		/// </summary>
		public bool   ActivateWithKeyVisibility       => !HasUnlockApplied;
		public string ActivateWithKeyDescription
		{
			get
			{
				// Plugin text is formatted with the plugin name; application text instead has its
				// app tag replaced.
				if( _currentPlugin != null )
					return string.Format( SecurityResources.ActivateWithKeyPluginDescription, _currentPlugin.Name );

				return _rights.ReplaceAppTag( SecurityResources.ActivateWithKeyDescription );
			}
		}

		public RelayCommand ActivateWithKeyCommand => _activateWithKeyCommand ?? (_activateWithKeyCommand = new RelayCommand( ActivateWithKey ));

		void ActivateWithKey()
		{
			ActivateWithKey( null, _rights );
		}

		public static void ActivateWithKey( Window owner, RightsManagementUIBase rights )
		{
			// Falls back to whichever application window is active; if none is, owner stays null
			// and the dialog opens without an owner.
			owner = owner ?? Application.Current.Windows.Cast<Window>().FirstOrDefault( w => w.IsActive );

			ActivationKeyDialog.ShowDialog( owner, rights );
		}

		//
		// Request Unlock
		//
		public string CreateRequestFilename() => CreateRequestFilename( _rights );

		public RelayCommand GenerateUnlockRequestCommand => _generateUnlockRequestCommand ?? (_generateUnlockRequestCommand = new RelayCommand( GenerateUnlockRequest ));

		public void GenerateUnlockRequest()
		{
			GenerateUnlockRequest( null, _rights, CreateRequestFilename() );
		}

		public void GenerateUnlockRequest( Window owner )
		{
			GenerateUnlockRequest( owner, _rights, CreateRequestFilename() );
		}

		public static void GenerateUnlockRequest( Window owner, RightsManagementUIBase rights )
		{
			GenerateUnlockRequest( owner, rights, CreateRequestFilename( rights ) );
		}

		public static void GenerateUnlockRequest( RightsManagementUIBase rights, string fileName )
		{
			GenerateUnlockRequest( null, rights, fileName );
		}

		public static void GenerateUnlockRequest( Window owner, RightsManagementUIBase rights, string fileName, ValidateSysInfo validateSysInfo = null )
		{
			// Every request path funnels into this overload: it picks the file, probes
			// connectivity, builds the request on a background task, then reports the outcome on
			// the UI thread.
			owner = owner ?? Application.Current.Windows.Cast<Window>().FirstOrDefault( w => w.IsActive );

			var dialog = new SaveFileDialog
			{
				Filter           = $"{SecurityResources.UnlockRequest}|{"*.request"}",
				FileName         = fileName,
				DefaultExt       = ".request",
				InitialDirectory = Environment.GetFolderPath( Environment.SpecialFolder.Desktop )
			};

			var dialogResult = dialog.ShowDialog( owner );
			// A cancelled or closed save dialog ends the operation before any network check is
			// made.
			if( dialogResult != true )
				return;

			//
			// First validate the system, since this can take a while on some systems that are
			// incompatible with IPv6.
			//
			bool offline = false;
			// A short-timeout probe returns a byte of flags that the PalmPrintTypes helpers test
			// for reachability of the time server and the unlock site.
			byte sysValidation = SystemInfo.ValidateSystemSubscription( TimeoutType.ShortTimeout, rights.UnlockHost );
			if( !PalmPrintTypes.IsDateTimeServerSiteReachable( sysValidation ) )
			{
				// With no active network card there is nothing to ask the user; setting bit 1
				// keeps sysValidation non-zero, so the task builds SystemInfo from these flags
				// instead of running the full timed check.
				if( !SystemInfo.AnyNetworkInterfaceCardsActive() )
				{
					sysValidation |= 1;
				}
				else if( UniformMessageBox.ShowConfirmation( owner, SecurityResources.ConnectedToInternet, MessageBoxButton.YesNo ) == MessageBoxResult.Yes )
				{
					// The user confirmed an internet connection despite the failed probe, so
					// sysValidation is reset to 0, forcing the full timed SystemInfo check, and
					// the progress dialog will be shown.
					offline = true;
					sysValidation = 0;
				}
				else
				{
					// The user declined, so the request is built from the probe flags, as with no
					// network card.
					sysValidation |= 1;
				}
			}
			else if( !PalmPrintTypes.IsUnlockSiteReachable( sysValidation ) )
			{
				// The time server answered but the unlock site did not; this takes the same
				// full-check path with a progress dialog.
				offline = true;
				sysValidation = 0;
			}

			// The progress dialog's timeout uses the regular timeout, matching the
			// SystemInfo.Create call inside the task.
			int timeoutMs = SubscriptionSupport.CalcValidateComputerTimeoutMs( TimeoutType.RegularTimeout );

			var progress = ProgressDialog.Create( owner, SecurityResources.GenerationProgress, TimeSpan.FromMilliseconds( timeoutMs ), false );
			var context = progress.ProgressDialog;
			// One token source is shared by the task, the progress dialog and the checks after it,
			// so a cancel in the dialog is visible below.
			context.CancellationToken = new CancellationTokenSource();

			// Assigned inside the task and read after it finishes; null means no system info was
			// produced.
			SystemInfo    sysInfo     = null;
			Task processTask = Task.Factory.StartNew( () =>
			{
				// Captured before GetPalmPrint so the check below uses the cache state from before
				// this call.
				bool sysInfoNotCached = !rights.IsPalmPrintCached;

				IPalmPrint palmPrint = rights.GetPalmPrint();
				// A cached palm print that does not use the faster signature is discarded and
				// regenerated; reset must come first or GetPalmPrint would return the same cached
				// value.
				if( !sysInfoNotCached && !PalmPrintTypes.IsUsingFasterPalmPrintSignature( palmPrint ) )
				{
					rights.UiResetPalmPrint();
					palmPrint = rights.GetPalmPrint();
				}
				
				// An empty palm print faults the task, and the message reaches the user through
				// the IsFaulted branch.
				if( !palmPrint.Any() )
					throw new Exception( SecurityResources.UnableToCreateRequest );

				// Non-zero flags from the probe above are reused directly; zero triggers a full,
				// cancellable system check.
				if( sysValidation != 0 )
					sysInfo = SystemInfo.Create( sysValidation );
				else
					sysInfo = SystemInfo.Create( TimeoutType.RegularTimeout, context.CancellationToken.Token );

				// With a validation callback, the file is deleted here and rewritten on the UI
				// thread only after the callback accepts sysInfo.
				if( sysInfo != null && (validateSysInfo == null) )
					UnlockRequest.Create( dialog.FileName, palmPrint, rights, sysInfo );
				else
					FileUtilities.DeleteFile( dialog.FileName );
			}, context.CancellationToken.Token );

			// Only the offline paths show a progress dialog; otherwise the UI thread simply blocks
			// until the task ends.
			if( offline )
				progress.ShowDialog( processTask );
			else if( !processTask.IsCompleted )
				processTask.Wait( context.CancellationToken.Token );

			// Checked first, so a cancel takes precedence over a fault or success; any partly
			// written request is deleted.
			if( context.CancellationToken.IsCancellationRequested ) // Cancelled
			{
				FileUtilities.DeleteFile( dialog.FileName );

				var allowOfflineWithCachedPalmPrint = false;
				if( rights.IsPalmPrintCached )
				{
					// Answering No to this question is what opts into an offline request built
					// from the cached palm print.
					allowOfflineWithCachedPalmPrint = UniformMessageBox.ShowConfirmation( owner, SecurityResources.SubscriptionBasedUnlockQuestion, MessageBoxButton.YesNo ) == MessageBoxResult.No;
				}

				if( allowOfflineWithCachedPalmPrint )
				{
					// Client asked us not to check the system subscription. Create request using cached subscription
					UnlockRequest.Create( dialog.FileName, rights.GetPalmPrint(), rights, SystemInfo.CreateNoInternet() );
					UniformMessageBox.ShowInformation( owner, string.Format( SecurityResources.UnlockRequestGenerated, dialog.FileName ) );
				}
				else
				{
					UniformMessageBox.ShowInformation( owner, SecurityResources.GenerationOfUnlockRequestCancelled );
				}
			}
			else if( processTask.IsFaulted ) // Error
			{
				FileUtilities.DeleteFile( dialog.FileName );

				// The innermost exception is shown because the task's exception arrives wrapped in
				// an AggregateException.
				var inner = Logger.GetInnerMostException( processTask.Exception );
				UniformMessageBox.ShowError( owner, inner.Message );
			}
			else if( (sysInfo != null) && (validateSysInfo != null) )
			{
				// The callback may swap sysInfo for a new instance; returning false leaves no
				// request file, since the task already deleted it.
				if( !validateSysInfo( ref sysInfo ) )
					return;

				UnlockRequest.Create( dialog.FileName, rights.GetPalmPrint(), rights, sysInfo );
				UniformMessageBox.ShowInformation( owner, string.Format( SecurityResources.UnlockRequestGenerated, dialog.FileName ) );
			}
			else
			{
				UniformMessageBox.ShowInformation( owner, string.Format( SecurityResources.UnlockRequestGenerated, dialog.FileName ) );
			}
		}

		/// <summary>
		/// Gets message for the <see cref="ApplyUnlockFileCommand"/> help popup
		/// </summary>
		/// <remarks>
		/// This is used by the XAML that creates the FileDlg control for applying an unlock file
		/// </remarks>
		public string ApplyUnlockFileHelp => _rights.ReplaceAppTag( SecurityResources.ApplicationRegisterUnlock );

		/// <summary>
		/// Gets command to apply unlock file
		/// </summary>
		/// <remarks>
		/// This is used by the XAML that creates the FileDlg control for applying an unlock file
		/// </remarks>
		public RelayCommand ApplyUnlockFileCommand => _applyUnlockFileCommand ?? (_applyUnlockFileCommand = new RelayCommand( ApplyUnlockFile ));

		public void ApplyUnlockFile() => ApplyUnlockFile( null );

		public void ApplyUnlockFile( Window owner )
		{
			owner = owner ?? Application.Current.Windows.Cast<Window>().FirstOrDefault( w => w.IsActive );

			// Matches files named exactly "unlock" or "unlock" with any extension; the same
			// constant is also the default file name.
			var dlgFilter = $"{SecurityResources.ChooseUnlockFilter}|{DlgUserFilter};{DlgUserFilter}.*";
			var dlg = new OpenFileDialog
			{
				Filter           = dlgFilter,
				FileName         = DlgUserFilter,
				DefaultExt       = "",
				CheckFileExists  = true,
				AddExtension     = false,
				Title            = SecurityResources.ChooseUnlockTitle,
				InitialDirectory = Environment.GetFolderPath( Environment.SpecialFolder.Desktop )
			};

			var result = dlg.ShowDialog( owner );
			if( result != true )
				return;

			//
			// Generate the unlock file and validate
			//
			try
			{
				// The rights object applies the file and returns the resulting unlock status used
				// for the messages below.
				var status = _rights.ApplyUnlockFile( owner, dlg.FileName );

				// Bindings refresh even when the load status is not Unlocked, so the screen shows
				// the failed state too.
				OnUnlockApplied();

				if( status.LoadStatus != PermissionStatus.Unlocked )
					return; // Already warned the user

				string message = null;
				var    warning = false;
				// Only one message is shown, chosen in priority order: subscription expiry, then
				// internet warning, then a plugin still locked.
				if( status.IsSubscriptionAboutToExpire || status.HasSubscriptionExpired )
				{
					warning = true;
					message = status.GetSubscriptionExpirationDescription();
				}
				else if( status.InternetConnectionWarning )
				{
					warning = true;
					message = string.Format( _rights.ReplaceAppTag( SecurityStrings.UnlockDescriptionNoInternetWarning ), status.InternetConnectionWarningDays );
				}
				else if( IsCurrentPluginLocked() )
				{
					// Not a warning: the application is unlocked, but this plugin's permission is
					// not in the file, so plain information is shown.
					message = string.Format( _rights.ReplaceAppTag( SecurityResources.ActivatedFromUnlockFilePluginNotActivated ), _currentPlugin.Name );
				}

				if( !string.IsNullOrEmpty( message ) )
				{
					// Warnings are wrapped in the activated-with-warnings text; other messages are
					// shown as they are.
					if( warning )
						UniformMessageBox.ShowWarning( owner, string.Format( _rights.ReplaceAppTag( SecurityResources.ActivatedFromUnlockFileWithWarnings ), message ) );
					else
						UniformMessageBox.ShowInformation( owner, message );
				}
			}
			catch( Exception ex )
			{
				// Any failure while applying, including in OnUnlockApplied, is logged and replaced
				// by one generic error; bindings are not refreshed in that case.
				Logger.LogException( ex );
				UniformMessageBox.ShowError( owner, _rights.ReplaceAppTag( SecurityResources.UnableToActivateWithUnlockErrorMessage ) );
				return;
			}
		}

		/// <summary>
		/// Called from the rights' UnlockStatusChanged handler and from OnUnlockApplied to refresh
		/// bindings after a state change.
		/// </summary>
		public void RaisePropertiesChanged()
		{
			RaisePropertyChanged();
		}

		public PermissionStatus UnlockStatus => _rights.GetUnlockStatus();
		public IEnumerable<UnlockableFeatureContext> FeatureStatuses
		{
			get
			{
				var status = _rights.GetUnlock();

				var features = new List<UnlockableFeatureContext>();
				// When features are unavailable, each feature disabled while locked is listed as
				// locked, with no trials and no trial licence.
				if( !_rights.AreFeaturesAvailable() )
				{
					features.AddRange( _rights.FeaturesDisabledWhenLocked.Select( f => new UnlockableFeatureContext( f, false, false, 0, false ) ) );
				}

				foreach( var feature in _rights.AdditionalFeatures )
				{
					// Only additional features the current unlock grants a permission for are
					// listed; the out value reports whether that permission is a trial licence.
					if( status.HasPermission( feature.PermissionId, out var trialLicense ) )
					{
						if( status.HasEndDate && status.IsApplicationSubscription )
						{
							// A dated application subscription overrides the trial flag, so such
							// features are never shown as trials.
							trialLicense = false;
						}

						var trialsRemaining = _rights.RemainingTrialUses( feature.PermissionId, feature.MaxTrialUsages );
						features.Add( new UnlockableFeatureContext( feature, feature.IsUnlocked( _rights ), trialsRemaining, trialLicense ) );
					}
				}
				return features;
			}
		}

		public bool CanShowFeatures
		{
			get
			{
				// A plugin-specific screen never shows the feature list.
				if( _currentPlugin != null )
					return false;
				// Hide features if we only have built-in permissions
				if( _rights.AdditionalFeatures.Any() )
					return true;
				if( _rights.FeaturesDisabledWhenLocked.Any() )
					return true;
				return false;
			}
		}

		public Brush UnlockStatusMessageForeground
		{
			get
			{
				if( !_rights.AreFeaturesAvailable() )
				{
					return Application.Current.TryFindResource( AssetResourceKeys.InvalidForeground ) as Brush;
				}
				return Application.Current.TryFindResource( AssetResourceKeys.ControlStandoutForeground ) as Brush;
			}
		}

		public string UnlockStatusMessage
		{
			get
			{
				string unlockInfo;
				string subscriptionInfo;
				if( _currentPlugin != null )
				{
					(unlockInfo, subscriptionInfo) = _rights.GetUnlock().PermissionToString( _currentPlugin.Name, _currentPlugin.PermissionId );
				}
				else
				{
					(unlockInfo, subscriptionInfo) = _rights.GetUnlockStatusString();
				}
				// Join strings if they exist
				if( !string.IsNullOrEmpty( unlockInfo ) && !string.IsNullOrEmpty( subscriptionInfo ) )
					return unlockInfo + " - " + subscriptionInfo;
				// Example: unlockInfo "A" and subscriptionInfo "B" give "A - B"; if only one is
				// non-empty it is returned alone, and if neither is, the result is empty.
				if( !string.IsNullOrEmpty( unlockInfo ) )
					return unlockInfo;
				if( !string.IsNullOrEmpty( subscriptionInfo ) )
					return subscriptionInfo;
				return string.Empty;
			}
		}

		/// <summary>
		/// Evaluates the whole UnlockStatusDescription chain on each read.
		/// </summary>
		public bool CanShowUnlockStatusDescription => !string.IsNullOrEmpty( UnlockStatusDescription );

		public string UnlockStatusDescription
		{
			get
			{
				// A locked plugin gets priority; trials above 0 show the count, exactly 0 shows
				// the no-trials text, and a negative count falls through to the application
				// checks.
				if( _currentPlugin != null && !_currentPlugin.IsUnlocked( _rights ) )
				{
					var trials = _rights.RemainingTrialUses( _currentPlugin.PermissionId, _currentPlugin.MaxTrialUsages );
					if( trials > 0 )
					{
						return string.Format( SecurityStrings.UnlockDescriptionPluginWelcomeHasTrials, trials );
					}
					
					if( trials == 0 )
					{
						return string.Format( SecurityStrings.UnlockDescriptionPluginWelcomeNoTrials, _currentPlugin.Name );
					}
				}
				var unlockStatus = _rights.GetUnlock();
				// Compares the load status, not the plugin status, so this applies whenever the
				// application unlock is loaded.
				if( this.UnlockStatus == PermissionStatus.Unlocked )
				{
					if( unlockStatus.IsSubscriptionAboutToExpire )
						return unlockStatus.GetSubscriptionExpirationDescription();
					if( unlockStatus.InternetConnectionWarning )
						return string.Format( _rights.ReplaceAppTag( SecurityStrings.UnlockDescriptionNoInternetWarning ), unlockStatus.InternetConnectionWarningDays );
					// Dated unlocks that are not application subscriptions show their type and end
					// date.
					if( unlockStatus.HasEndDate && !unlockStatus.IsApplicationSubscription )
						return string.Format( SecurityStrings.UnlockDescriptionPluginSubscriptionValidUntil, unlockStatus.UnlockTypeToString(), unlockStatus.GetUnlockEndDateAsText() );
					return string.Empty;
				}
				// Trial text appears only with no unlock applied and trial support on; for example
				// 5 days gives the days-left text, 1 gives the expiring-tomorrow text.
				if( !unlockStatus.IsUnlockApplied() && _rights.SupportsTrialUsage )
				{
					var daysRemainingInTrialPeriod = _rights.DaysRemainingInTrialPeriod;
					if( daysRemainingInTrialPeriod > 1 )
					{
						return string.Format( SecurityResources.DaysLeftInTrial, daysRemainingInTrialPeriod );
					}
					if( daysRemainingInTrialPeriod == 1 )
					{
						return _rights.ReplaceAppTag( SecurityStrings.UnlockDescriptionTrialPeriodExpiringTomorrow );
					}
					// At 0 days, the expired text needs product use after the trial to be
					// disallowed; otherwise a list of disabled features picks the second text, and
					// anything else falls to the checks below.
					if( daysRemainingInTrialPeriod == 0 )
					{
						if( !_rights.AllowProductUsageAfterTrial )
						{
							return _rights.ReplaceAppTag( SecurityStrings.UnlockDescriptionTrialPeriodExpired );
						}
						if( _rights.FeaturesDisabledWhenLocked.Any() )
						{
							return _rights.ReplaceAppTag( SecurityStrings.UnlockDescriptionTrialPeriodExpiredWithDisabledFeatures );
						}
					}
				}
				// Reached also when a trial is running with more than one day left but no trial
				// message applied, or when unlocked status checks were skipped.
				if( _rights.FeaturesDisabledWhenLocked.Any() )
				{
					return SecurityStrings.UnlockDescriptionDisabledFeatures;
				}
				return string.Empty;
			}
		}

		public bool CanShowUnlockInstructions => !string.IsNullOrEmpty( UnlockInstructions );

		public string UnlockInstructions
		{
			get
			{
				// Revalidation instructions take precedence over the FIPS and renewal
				// instructions.
				if( this.CanShowValidateUnlock )
				{
					return SecurityResources.RevalidateComputerInstructions;
				}

				var status = _rights.GetUnlock();
				if( status.LoadStatus == PermissionStatus.FipsEnabledDecryptionError )
				{
					return SecurityResources.RefreshLicenseForFipsInstructions;
				}
				if( status.LoadStatus == PermissionStatus.Unlocked && status.IsSubscriptionAboutToExpire )
				{
					return SecurityResources.ManualActivationInstructions;
				}
				return string.Empty;
			}
		}

		public ImageSource UnlockStatusIcon
		{
			get
			{
				string imageName;
				// This overload takes the plugin (possibly null) and returns a different enum from
				// the one in UnlockStatus, with trial and warning variants.
				switch( _rights.GetUnlockStatus( _currentPlugin ) )
				{
					case Quaneren.Security.ApplicationUnlockedStatus.Unlocked:
						// A plugin shows its own image when unlocked, even with a warning; the
						// application shows its image only when fully unlocked.
						imageName = _currentPlugin != null ? _currentPlugin.ImageName : _rights.ImageName;
						break;
					case Quaneren.Security.ApplicationUnlockedStatus.UnlockedWithWarning:
						imageName = _currentPlugin != null ? _currentPlugin.ImageName : "Warning";
						break;
					case Quaneren.Security.ApplicationUnlockedStatus.UnlockedInTrialPeriod:
						imageName = "Time";
						break;
					case Quaneren.Security.ApplicationUnlockedStatus.UnlockedInTrialPeriodWithWarning:
						imageName = "TimeSoon";
						break;
					case Quaneren.Security.ApplicationUnlockedStatus.Locked:
						imageName = "Lock";
						break;
					default:
						// Any status value not listed throws instead of showing an arbitrary icon.
						throw new ArgumentOutOfRangeException();
				}
				// The image is resolved at 32 by 32 with this view model passed as the service
				// provider.
				return BindImageExtension.Get( imageName, 32, 32, this ) as ImageSource;
			}
		}

		// Event to notify listeners that an unlock file has been applied
		public event EventHandler UnlockApplied;
		/// <summary>
		/// Bindings are refreshed before the event fires, so listeners reading this view model see
		/// the new state.
		/// </summary>
		public void OnUnlockApplied()
		{
			RaisePropertiesChanged();
			UnlockApplied?.Invoke( this, EventArgs.Empty );
		}

		/// <summary>
		/// Evaluated on each access; null when no application window is active.
		/// </summary>
		public Window ActiveWindow => System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault( w => w.IsActive );

		// View properties
		public bool RenewUnlockVisibility
		{
			get
			{
				// Checks run in order: no unlock hides renew, a FIPS decryption error shows it
				// before the offline check can hide it, and offline unlocks hide it.
				var currentStatus = _rights.GetUnlock();
				if( !currentStatus.IsUnlockApplied() )
					return false;
				if( currentStatus.LoadStatus == PermissionStatus.FipsEnabledDecryptionError )
					return true; // Show option to reload the license file that was required for FIPS Compliance mode
				if( currentStatus.IsOfflineUnlock() )
					return false;
				// Shown only when there is no internet connection issue with the online unlock.
				return !currentStatus.HasInternetConnectionIssue();
			}
		}

		// ReSharper disable once InconsistentNaming
		public string RenewUnlockButtonTitle => string.Format( SecurityResources.RenewTypedUnlock, _rights.GetUnlock().UnlockTypeToString() );

		public string RenewUnlockButtonDescription
		{
			get
			{
				// Dated unlocks get the subscription renewal description.
				if( _rights.GetUnlock().HasEndDate )
					return SecurityResources.RenewCurrentSubscriptionUnlockDescription;

				return SecurityResources.RenewCurrentUnlockDescription;
			}
		}

		public RelayCommand RenewUnlockCommand => _renewUnlockCommand ?? (_renewUnlockCommand = new RelayCommand( RequestUnlockRenewal ));

		public void RequestUnlockRenewal()
		{
			try
			{
				// Bindings refresh only when the renewal call returns normally; failures log the
				// innermost exception and show a fixed message.
				SubscriptionUi.RequestUnlockRenewal( ActiveWindow, _rights );
				this.OnUnlockApplied();
			}
			catch( Exception ex )
			{
				Logger.LogException( Logger.GetInnerMostException( ex ) );
				UniformMessageBox.ShowError( SecurityResources.RenewFailed );
			}
		}

		//
		// Deactivate Unlock
		//
		public bool DeactivateUnlockVisibility
		{
			get
			{
				// Deactivation is offered for any applied unlock without an internet connection
				// issue, whether offline or online.
				var currentStatus = _rights.GetUnlock();
				if( !currentStatus.IsUnlockApplied() )
					return false;
				return !currentStatus.HasInternetConnectionIssue();
			}
		}

		public string DeactivateUnlockTitle => _rights.ReplaceAppTag( SecurityResources.DeactivateUnlockRequestTitle );

		public string DeactivateUnlockHelp
		{
			get
			{
				// Offline unlocks get the plain deactivate help, others get the deactivation
				// request help.
				if( _rights.GetUnlock().IsOfflineUnlock() )
					return _rights.ReplaceAppTag( SecurityResources.DeactivateUnlockHelp );

				return _rights.ReplaceAppTag( SecurityResources.DeactivateUnlockRequestHelp );
			}
		}

		public RelayCommand DeactivateUnlockCommand => _deactivateUnlockCommand ?? (_deactivateUnlockCommand = new RelayCommand( RequestUnlockDeactivation ));

		public void RequestUnlockDeactivation()
		{
			// The foreground brush is raised again explicitly after the general refresh, since it
			// depends on feature availability.
			SubscriptionUi.RequestUnlockDeactivate( ActiveWindow, _rights );
			this.OnUnlockApplied();
			RaisePropertyChanged( () => UnlockStatusMessageForeground );
		}

		public RelayCommand ValidateSystemForSubscriptionsCommand => _validateSystemCommand ?? (_validateSystemCommand = new RelayCommand( ValidateSystemForSubscriptions ));

		public void ValidateSystemForSubscriptions()
		{
			// Does not call OnUnlockApplied, so bindings are not refreshed afterwards.
			SubscriptionUi.ValidateComputerForSubscriptions( this.ActiveWindow, _rights );
		}

		public bool RetrieveUnlockFileVisibility
		{
			get
			{
				var currentStatus = _rights.GetUnlock();
				if( !currentStatus.IsUnlockApplied() )
					return false;
				// Only offline unlocks have a stored unlock file the user can save a copy of.
				return currentStatus.IsOfflineUnlock();
			}
		}

		public RelayCommand RetrieveUnlockFileCommand => _retrieveUnlockFileCommand ?? (_retrieveUnlockFileCommand = new RelayCommand( RetrieveUnlockFile ));

		void RetrieveUnlockFile()
		{
			var owner = this.ActiveWindow;

			// A missing stored file ends the command silently, without a dialog or message.
			var srcName = _rights.UnlockFilePath;
			if( !File.Exists( srcName ) )
				return;

			// The default name is the "unlock.{app}" template with the app tag replaced and spaces
			// removed, so it matches the filter used when applying.
			var defaultFilename = CreateUnlockFilename( "unlock.{app}" );

			var dlgFilter = $"{SecurityResources.ChooseUnlockFilter}|{DlgUserFilter};{DlgUserFilter}.*";
			var dlg = new SaveFileDialog
			{
				Filter = dlgFilter,
				FileName = defaultFilename,
				DefaultExt = string.Empty,
				AddExtension = false,
				InitialDirectory = Environment.GetFolderPath( Environment.SpecialFolder.Desktop )
			};

			var result = dlg.ShowDialog( owner );
			if( result != true )
				return;

			try
			{
				// Overwrites an existing file at the chosen path; copy errors are shown with their
				// message rather than logged.
				File.Copy( srcName, dlg.FileName, true );
				UniformMessageBox.ShowInformation( owner, string.Format( SecurityResources.UnlockFileRetrieved, dlg.FileName ) );
			}
			catch( Exception ex )
			{
				UniformMessageBox.ShowError( owner, string.Format( SecurityResources.ErrorRetrievingUnlockFile, ex.Message ) );
			}
		}

		public bool CanShowValidateUnlock
		{
			get
			{
				var unlock = _rights.GetUnlock();
				// An Unlocked load shows revalidation only with an internet warning; no-internet
				// and invalid-clock statuses always show it; other statuses never do.
				switch( unlock.LoadStatus )
				{
					case PermissionStatus.Unlocked:
						return unlock.InternetConnectionWarning; // Assume always want to try to validate if we have this warning
					case PermissionStatus.UnableToConnectToInternet:
					case PermissionStatus.InvalidSystemClock:
						return true; // Always want to try to validate these
				}
				return false;
			}
		}

		public RelayCommand ValidateUnlockCommand => _validateUnlockCommand ?? (_validateUnlockCommand = new RelayCommand( ValidateUnlock ));

		void ValidateUnlock()
		{
			var owner = this.ActiveWindow;
				
			// Both checks run before the reload: with no active network card, or if the user does
			// not confirm a connection, the unlock is left untouched.
			if( !SystemInfo.AnyNetworkInterfaceCardsActive() )
			{
				UniformMessageBox.ShowError( owner, SecurityResources.ErrorNoNicFound );
				return;
			}

			if( UniformMessageBox.ShowConfirmation( owner, SecurityResources.ConnectedToDomainOrInternet, MessageBoxButton.YesNo ) != MessageBoxResult.Yes )
			{
				UniformMessageBox.ShowInformation( owner, SecurityResources.PleaseConnectComputerToInternet );
				return;
			}
			// Reloads the unlock with a regular timeout and upgrades disabled, then refreshes
			// bindings before the resulting status is read.
			_rights.LoadUnlock( owner, TimeoutType.RegularTimeout, allowUpgrades: false );

			this.OnUnlockApplied();

			// Success is judged by the freshly reloaded status; any value other than Unlocked
			// reports a failed validation.
			if( UnlockStatus != PermissionStatus.Unlocked )
			{
				UniformMessageBox.ShowError( owner, _rights.ReplaceAppTag( SecurityResources.ValidationFailed ) );
				return;
			}

			UniformMessageBox.ShowInformation( owner, SecurityResources.ValidationSuccess );
		}

		/// <summary>
		///     Gets the service object of the specified type
		/// </summary>
		/// <returns>A service object of type serviceType. Null if there is no service object of type serviceType.</returns>
		/// <param name="serviceType">An object that specifies the type of service object to get.</param>
		public object GetService(Type serviceType)
		{
			return null;
		}
	}
}
