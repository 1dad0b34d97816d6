using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

using System.Linq;
using System.Globalization;
using UnlockStatus = Quaneren.Security.UnlockStatus;

namespace Quaneren.Security
{
	//
	// This implementation is to help user to create their customized rights management.
	// All the user needs to do is to specify the bytes and strings for the two unlock
	// encryption and all the path information like the product name and unlock file path.
	//
	//
	public abstract class RightsManagementBase : IRightsManagement
	{
		public virtual int DaysInTrialPeriod
		{
			get
			{
				return 30;
			}
		}

        //
		// This will be the currently used encryption for legacy unlock.
		public abstract byte[] Unlock4ObfuscationParameters { get; }

		// This is the parameters used to parse the public unlock key only.
		public abstract byte[] Unlock4PublicUnlockParameters { get; }

        // This will be the currently used encryption.
		public abstract byte[] Unlock5ObfuscationParameters { get; }

        // This is the parameters used to parse the public unlock key only.
        public abstract byte[] Unlock5PublicUnlockParameters { get; }

        // This is the parameters used to parse the public signing key only.
        public abstract byte[] Unlock5PublicSigningParameters { get; }


		//
		// This will return the new style trial periods where no machine signature is needed,
		// all installs will have the same trial period.
		public virtual bool SupportsTrialUsage
		{
			get
			{
				return true;
			}
		}

		public virtual bool AllowProductUsageAfterTrial
		{
			get
			{
				return true;
			}
		}

		public virtual IPalmPrint GetPalmPrint()
		{
            lock (_palmPrintLock)
			{
				// Computed once and cached; ResetPalmPrint, or a signature-type mismatch in
				// UpdatePalmPrintBasedOnAuthorization, clears it so the next call recomputes.
				return _palmPrint ?? (_palmPrint = PalmPrint.GetPalmPrint(UnlockProductId));
			}
		}

        public virtual bool IsPalmPrintCached
        {
            get
            {
                lock (_palmPrintLock)
                {
                    return (_palmPrint != null);
                }
            }
        }

        protected internal void ResetPalmPrint()
        {
            lock (_palmPrintLock)
            {
                _palmPrint = null;
            }
        }

		public abstract string UnlockPath { get; }
        public abstract string UnlockProductId { get; }

        internal const int PlugInDefaultUses = 5;
	    protected IPalmPrint _palmPrint;
		public const string   UnlockFilename = @"unlock";
		
		// If the RightsManagement object already exists and the file is updated then for an existing
		// RightsManagement object we need to recognize that the file has been updated
		private UnlockStatus _unlock;
        protected readonly object _palmPrintLock = new object();
        private readonly object _unlockLock = new object();

        public virtual string UnlockFilePath
		{
			get
			{
				return Path.Combine(UnlockPath, UnlockFilename);
			}
		}

        public string UnlockRequestFilePath
        {
            get
            {
                return UnlockFilePath + ".request";
            }
        }

        public virtual string PrevUnlockFilePath
		{
			get
			{
                // Any failure, such as an entry assembly with no file location, yields an empty
                // string, meaning no previous file.
                try
                {
				    var entryAssembly = Assembly.GetEntryAssembly();
				    if (entryAssembly == null)
				    {
					    return String.Empty;
				    }

				    var major = AssemblyName.GetAssemblyName(entryAssembly.Location).Version.Major;
				    if (major <= 1)
				    {
					    return String.Empty;
				    }

				    // For an entry assembly at version 5.x this looks for UnlockFilePath + "4",
				    // e.g. "unlock4" beside the current file. Major versions 0 and 1 have no
				    // earlier file to look for.
				    major--;
				    string path = UnlockFilePath + major;
				    return File.Exists(path) ? path : String.Empty;
				}
                catch
                {
                    return String.Empty;
                }
			}
		}

        public string UnlockLogFilePath
        {
            get
            {
                return UnlockFilePath + ".log";
            }
        }
		public event EventHandler UnlockStatusChanged;
		public static readonly DateTime NoInstallDate = DateTime.MinValue;
		protected DateTime? _installDate;

        protected virtual UnlockStatus LoadInitialUnlock()
        {
            return LoadUnlock(TimeoutType.RegularTimeout);
        }
		protected virtual void RaiseUnlockChangedEvent()
		{
			if (UnlockStatusChanged != null)
			{
				UnlockStatusChanged(this, EventArgs.Empty);
			}
		}

		// Return the current unlock file or null if it does not exist and cannot be loaded
		public UnlockStatus GetUnlock()
		{
		    bool raiseEvent = false;
		    try
		    {
		        lock (_unlockLock)
		        {
		            if (_unlock == null)
		            {
                        _unlock = LoadInitialUnlock();
		                raiseEvent = (_unlock != null);
		            }
		            return _unlock;
		        }
            }
		    finally
		    {
		        // The event is raised from the finally block after the lock statement has exited,
		        // so handlers that call back into this object run without _unlockLock held. It
		        // fires only when this call did the load and got a non-null result.
		        if (raiseEvent)
		        {
                    RaiseUnlockChangedEvent();
                }
		    }
		}

        protected internal void SetUnlock(UnlockStatus unlock)
		{
            lock (_unlockLock)
            {
                _unlock = unlock;
            }
			// Raised after the lock is released, so a handler does not hold _unlockLock while it
			// runs.
			RaiseUnlockChangedEvent();
		}

        // Reset the unlock to cause it to be loaded on next access
        protected internal void ResetUnlock(bool quietly = false)
        {
            lock (_unlockLock)
            {
                _unlock = null;
            }
			if (!quietly)
			{
				RaiseUnlockChangedEvent();
			}
        }

		// Reload the unlock or return null if it cannot be loaded. Update the status in
		// the object
		public UnlockStatus ReloadUnlock()
		{
			lock (_unlockLock)
			{
				// Clearing and reloading under one lock keeps another thread from loading in
				// between. Monitor locks are re-entrant, so the nested GetUnlock call takes the
				// same lock without blocking.
				_unlock = null;
				return GetUnlock();
			}
		}

		// Set status that the unlock file could not be loaded
		protected void SetUnlockToUnloaded()
		{
			SetUnlock(new UnlockStatus(PermissionStatus.UnableToLoad));
		}

        protected internal virtual UnlockStatus LoadUnlock(TimeoutType validationTimeout, CancellationToken? cancelToken = null)
		{
			return LoadUnlockStatus(UnlockFilePath, validationTimeout, out bool _, cancelToken);
		}
		
		private void UpdatePalmPrintBasedOnAuthorization(Authorization authorization)
		{
			var authorizationPalmPrint = authorization.GetPalmPrint(); // this is the palmprint that was signed
			lock (_palmPrintLock)
			{
				// recreate the palm print if it is a different type from the palm print signed in the unlock file.
				if (_palmPrint != null && PalmPrintTypes.IsUsingFasterPalmPrintSignature(authorizationPalmPrint) !=
					PalmPrintTypes.IsUsingFasterPalmPrintSignature(_palmPrint))
				{
					_palmPrint = null;
				}

				if (_palmPrint == null)
				{
					_palmPrint = PalmPrint.GetPalmPrint(UnlockProductId, !PalmPrintTypes.IsUsingFasterPalmPrintSignature(authorizationPalmPrint));
				}
			}
		}

		private UnlockStatus LoadUnlockStatus(string fileName, TimeoutType validationTimeout, out bool couldNotAuthorize, CancellationToken? cancelToken = null)
		{
            Authorization authorization = Unlock.LoadUnlock(fileName, this, out PermissionStatus loadStatus);

		    if (authorization == null)
			{
				// If we could not load the authorization, return the reason it failed
				couldNotAuthorize = true;
				return new UnlockStatus(loadStatus);
			}
			
			// This must run before GetPalmPrint below, so the palm print checked against the file
			// uses the same signature type as the one signed into it.
			UpdatePalmPrintBasedOnAuthorization(authorization);

            // Now go ahead and get the unlock status from the unlock
            couldNotAuthorize = false;
			return Unlock.GetUnlockStatus(fileName, authorization, GetPalmPrint(), validationTimeout, cancelToken);
		}

		// Load the unlock status off from disk using the encryption parms
		protected virtual UnlockStatus LoadUnlockWithUpgrade(TimeoutType validationTimeout, CancellationToken? cancelToken = null)
		{
			// Check if there is a previous unlock file in a previous product directory
			if (!File.Exists(UnlockFilePath))
			{
				var prevUnlockPath = PrevUnlockFilePath;
				if (String.IsNullOrEmpty(prevUnlockPath))
				{
					// If we did not have an upgrade path to apply, then just return 'no unlock'
					return new UnlockStatus(PermissionStatus.UnableToLoad);
				}

				var unlockStatus = LoadUnlockStatus(prevUnlockPath, validationTimeout, out bool couldNotAuthorize, cancelToken);
				// A FIPS decryption failure on the old file is reported as no unlock rather than
				// as a FIPS error.
				if (unlockStatus.LoadStatus == PermissionStatus.FipsEnabledDecryptionError)
				{
					return new UnlockStatus(PermissionStatus.UnableToLoad);
				}

				// If we could definitely not authorize the unlock file then return exact reason for lock else whatever the result was
				// If the file upgrade verified everything but the version, check to see if the subscription file is expired
				// If it is not, then return 'OK Unlock'
				if (couldNotAuthorize || unlockStatus.LoadStatus == PermissionStatus.Unlocked)
				{
					return unlockStatus;
				}

				if (unlockStatus.LoadStatus == PermissionStatus.WrongProductVersion)
				{
				    byte systemValidation = SubscriptionSupport.LoadSystemValidationFromDisk(this);
				    if (systemValidation != 255)
				    {
				        unlockStatus             = new UnlockStatus(unlockStatus, systemValidation);
				    }

					return unlockStatus;
				}
				// Any other failure of the previous file counts as no unlock.
				return new UnlockStatus(PermissionStatus.UnableToLoad);
			}

            return LoadUnlock(validationTimeout, cancelToken);
		}

	    [Obsolete("This method is for internal user only and should not be called")]
		protected void CreateUnlockForTesting(PermissionStatus loadStatus)
		{
			// Checks the immediate caller's assembly name, so a call from any other assembly does
			// nothing.
			if (Assembly.GetCallingAssembly().GetName().Name == "WebUnlockTest") // only allow unit tests to use this function.
			{
				SetUnlock(new UnlockStatus(loadStatus));
			}
		}

	    [Obsolete("This method is for internal user only and should not be called")]
        protected void CreateUnlockForTesting(PermissionStatus loadStatus, Authorization authorization, int daysSinceConnect = 0)
        {
			if (Assembly.GetCallingAssembly().GetName().Name == "WebUnlockTest") // only allow unit tests to use this function.
			{
				// Make sure we go into internet error state if we've tried to connect for 4 days
				if (loadStatus == PermissionStatus.Unlocked && daysSinceConnect >= 4)
				{
					loadStatus = PermissionStatus.UnableToConnectToInternet;
				}

				SetUnlock(new UnlockStatus(loadStatus, authorization, (DateTime?)null));

				// Warning days count down from the 4-day limit: 2 days since connect gives 2, 3
				// gives 1. At 4 or more the status was already switched above.
				if (loadStatus == PermissionStatus.Unlocked	&& daysSinceConnect != 0 && daysSinceConnect > 1)
				{
					GetUnlock().SetInternetConnectionWarningDays(Math.Max(1, 4 - daysSinceConnect));
				}
			}
		}

		public PermissionStatus GetUnlockStatus()
		{
			return GetUnlock().LoadStatus;
		}

		public ApplicationUnlockedStatus GetUnlockStatus(UnlockableFeature currentPlugin)
		{
		    var unlock = GetUnlock();

			// Order matters: subscription and connection warnings are returned before the plugin
			// is checked, so a locked plugin still reports UnlockedWithWarning while either
			// warning is active.
			if (unlock.LoadStatus == PermissionStatus.Unlocked)
			{
				if (unlock.IsSubscriptionAboutToExpire)
				{
					return ApplicationUnlockedStatus.UnlockedWithWarning;
				}

				if (unlock.InternetConnectionWarning)
				{
					return ApplicationUnlockedStatus.UnlockedWithWarning;
				}

                if (currentPlugin != null)
                {
                    if (currentPlugin.IsUnlocked(this))
                    {
						return ApplicationUnlockedStatus.Unlocked;
					}

					if (RemainingTrialUses(currentPlugin.PermissionId, currentPlugin.MaxTrialUsages) > 0)
					{
						return ApplicationUnlockedStatus.Unlocked;
					}

					return ApplicationUnlockedStatus.Locked;
				}
				return ApplicationUnlockedStatus.Unlocked;
			}

		    // IsUsingTrialPeriod requires at least one remaining day, so the warning variant below
		    // is returned only when exactly 1 day remains.
		    if (IsUsingTrialPeriod(unlock))
		    {
		        if (DaysRemainingInTrialPeriod > 1)
		        {
                    return ApplicationUnlockedStatus.UnlockedInTrialPeriod;
                }
                return ApplicationUnlockedStatus.UnlockedInTrialPeriodWithWarning;
            }
		    return ApplicationUnlockedStatus.Locked;
		}

		public virtual (string lockStatus, string lockWarning) GetUnlockStatusString()
		{
			var unlockStatus = GetUnlock();
			// The trial check comes first, so while the trial lasts and no unlock is applied, the
			// trial text is shown whatever the load status.
			if (IsUsingTrialPeriod(unlockStatus))
			{
				return (SecurityStrings.UnlockStatusTrialPeriod, String.Empty);
			}

			string unlockStatusString;
			string unlockWarning = String.Empty;
			switch (unlockStatus.LoadStatus)
			{
				case PermissionStatus.Unlocked:
                    unlockStatusString = SecurityStrings.UnlockStatusActivated;
                    if (unlockStatus.HasEndDate && unlockStatus.IsApplicationSubscription)
					{
					    if (unlockStatus.HasSubscriptionExpired)
					    {
                            unlockWarning = String.Format(CultureInfo.CurrentCulture, SecurityStrings.UnlockStatusActivatedButExpired, unlockStatus.UnlockTypeToString(), unlockStatus.GetUnlockEndDateAsText());
					    }
					    else
					    {
                            unlockWarning = String.Format(CultureInfo.CurrentCulture, SecurityStrings.UnlockStatusSubscriptionValidUntil, unlockStatus.UnlockTypeToString(), unlockStatus.GetUnlockEndDateAsText());
                        }
                    }

					break;
				case PermissionStatus.InvalidSystemClock:
					unlockStatusString = SecurityStrings.UnlockStatusInvalidSystemClock;
					break;
				case PermissionStatus.UnableToConnectToInternet:
					unlockStatusString = SecurityStrings.UnlockStatusUnableToConnectToInternet;
					break;
				case PermissionStatus.AppSubscriptionExpired:
                    unlockStatusString = String.Format(CultureInfo.CurrentCulture, SecurityStrings.UnlockStatusSubscriptionExpiredOn, unlockStatus.UnlockTypeToString(), unlockStatus.GetUnlockEndDateAsText());
					break;
				case PermissionStatus.UnableToLoad:
					unlockStatusString = SecurityStrings.UnlockStatusDeactivated;
					break;
				case PermissionStatus.FipsEnabledDecryptionError:
					unlockStatusString = SecurityStrings.UnlockStatusFailedToDecryptDueToFips;
					break;
				case PermissionStatus.DecryptionError:
					unlockStatusString = SecurityStrings.UnlockStatusFailedToDecrypt;
					break;
				case PermissionStatus.WrongProductVersion:
					unlockStatusString = SecurityStrings.UnlockStatusWrongProductVersion;
					break;
				case PermissionStatus.InvalidComputer:
					unlockStatusString = SecurityStrings.UnlockStatusInvalidComputer;
					break;
				// Every PermissionStatus that can reach here needs its own case; any other value
				// throws.
				default:
					throw new ArgumentOutOfRangeException();
			}
			return (unlockStatusString, unlockWarning);
		}

        public bool IsPluginAvailable(Guid permissionGuid)
        {
            return GetUnlock().IsPluginAvailable(permissionGuid);
        }

		// Returns true if system is unlocked or true if one of the features are unlocked. If return falls then the system is locked
		public bool AreFeaturesAvailable()
		{
			// With a null plugin only the overall status counts; Locked here means no unlock and
			// no trial.
			return GetUnlockStatus(null) != ApplicationUnlockedStatus.Locked;
		}

		// Copy the specified file to the unlock path. Return the new unlock status
		protected UnlockStatus ApplyUnlockFile(string unlockFileName)
		{
			try
			{
				var destinationPath = UnlockFilePath;
				// Overwrites any existing unlock file. If the copy or the load throws, the status
				// becomes UnableToLoad; either way the returned value is the one just stored.
				File.Copy(unlockFileName, destinationPath, true);
				SetUnlock(LoadUnlock(TimeoutType.RegularTimeout));
			}
			catch
			{
				SetUnlockToUnloaded();
			}
			return GetUnlock();
		}

		// Open the registry key for the specified appGuid
		protected static RegistryKey OpenProductKey(string appGuid, bool openForWrite = false)
		{
			var classesRoot = Registry.ClassesRoot;
			// Looks in HKEY_CLASSES_ROOT\CLSID first, then under Wow6432Node. Returns null when
			// neither exists; the caller owns the returned key and must close it.
			var productKey = classesRoot.OpenSubKey($@"CLSID\{{{appGuid}}}", openForWrite)
                ?? classesRoot.OpenSubKey($@"Wow6432Node\CLSID\{{{appGuid}}}", openForWrite);

			return productKey;
		}

		// Open the registry key for the current process
		private static RegistryKey OpenProductKey(bool openForWrite = false)
		{
            Debug.Assert((Assembly.GetEntryAssembly() != null), "Unable to determine the program GUID used to access the registry. Please ensure that Assembly.GetEntryAssembly() does not return null.");

		    var entryAssembly = Assembly.GetEntryAssembly();
			
            if (entryAssembly == null)
			{
				return null;
			}

			// Only the first GuidAttribute on the entry assembly selects the key. With no entry
			// assembly or no such attribute the result is null; the Debug.Assert above fires only
			// in debug builds.
			var customAttributes = entryAssembly.GetCustomAttributes(false).OfType<GuidAttribute>();
			var guids            = customAttributes as GuidAttribute[] ?? customAttributes.ToArray();
			if (!guids.Any())
			{
				return null;
			}

		    var guidAttribute = guids.First();
		    var appGuid = guidAttribute.Value;

			return OpenProductKey(appGuid, openForWrite);
        }

	    public DateTime InstallDate
		{
			get
			{
				if (!SupportsTrialUsage)
				{
					return NoInstallDate;
				}

				if (_installDate != null)
				{
					return _installDate.Value;
				}

				// Cache NoInstallDate before reading, so a missing key, a missing or non-numeric
				// value, or any exception is remembered and the registry is not read again.
				_installDate = NoInstallDate;
				try
				{
					var key = OpenProductKey();
					if (key != null)
					{
						var date2k16 = uint.Parse(key.GetValue(null).ToString(), CultureInfo.InvariantCulture);
						int  days      = (int)(date2k16 % 32);
						date2k16 /= 32;
						int  months    = (int)(date2k16 % 12) + 1;
						date2k16 /= 12;
						// The registry default value packs the install date as ((year * 12) +
						// (month - 1)) * 32 + day. For example 775759 unpacks to day 15, month 3,
						// year 2020. A day of 0 makes the DateTime constructor throw, which leaves
						// NoInstallDate in place.
						int  years     = (int)date2k16;
						_installDate = new DateTime(years, months, days, 0, 0, 0, DateTimeKind.Local);

						// If the date is after now then this is a weird registry value, equate it to NoInstallDate
						// If the year is bogus then this is a weird registry key, equate it to NoInstallDate
						if (_installDate.Value.CompareTo(DateTime.Now) > 0 || years < 2016)
						{
							_installDate = NoInstallDate;
						}
						key.Close();
					}
				}
				catch
				{
				}

				return _installDate.Value;
			}
		}
		
		public bool IsInTrialPeriod
		{
			get
			{
				return DaysRemainingInTrialPeriod > 0;
			}
		}

		public bool HasTrialPeriodExpired
		{
			get
			{
				// Only an exact 0 counts as expired; -1 means no trial support or no install date,
				// which is neither in nor past the trial.
				return DaysRemainingInTrialPeriod == 0;
			}
		}

		public int DaysRemainingInTrialPeriod
		{
			get
			{
				if (!SupportsTrialUsage)
				{
					return -1;
				}

				DateTime installDate = InstallDate;

				if (installDate == NoInstallDate)
				{
					return -1;
				}

				// Counts whole elapsed days only. Installed 12 days ago gives 30 - 12 = 18, and 45
				// days ago clamps to 0.
				return Math.Max(0, DaysInTrialPeriod - DateTime.Now.Subtract(installDate).Days);
			}
		}

		public int DaysPastTrialPeriod
		{
			get
			{
				if (!SupportsTrialUsage)
				{
					return -1;
				}

				DateTime installDate = InstallDate;
				if (installDate == NoInstallDate)
				{
					return -1;
				}

				// Installed 45 days ago with a 30-day trial gives 15; inside the trial this clamps
				// to 0.
				return Math.Max(0, DateTime.Now.Subtract(installDate).Days - DaysInTrialPeriod);
			}
		}

		private bool IsUsingTrialPeriod(UnlockStatus unlockStatus)
		{
			// An applied unlock always takes precedence over the trial, whatever the trial state.
			return !unlockStatus.IsUnlockApplied() && SupportsTrialUsage && IsInTrialPeriod;
		}

		public bool HasInstallDate
		{
			get
			{
				return InstallDate != NoInstallDate;
			}
		}

		// Get the number of remaining features uses
		public int RemainingTrialUses(Guid permissionGuid, int plugInMaxUses = 5)
		{
			try
			{
                int remaining            = plugInMaxUses;
				var key = OpenProductKey();
				if (key != null)
				{
#pragma warning disable RS0030 // Do not used banned APIs
                        // Value names are the permission GUID in braces, upper case. A missing key
                        // or value yields plugInMaxUses, and a stored value is clamped to
                        // 0..plugInMaxUses. Any exception, such as a value that is not an int,
                        // also returns plugInMaxUses.
                        remaining = (int)key.GetValue($@"{{{permissionGuid}}}".ToUpperInvariant(), plugInMaxUses);                    
#pragma warning restore RS0030 // Do not used banned APIs
                    if (remaining < 0)
					{
						remaining = 0;
					}
					else if (remaining > plugInMaxUses)
					{
						remaining = plugInMaxUses;
					}
					key.Close();
				}
				return remaining;
			}
			catch
			{
				return plugInMaxUses;
			}
		}

		// Decrement the specified feature identified by permissionGuid from the count of available uses
		// This value is stored in the registry
		public void DecrementTrialUses(UnlockableFeature plugin)
		{
			// Uses of an unlocked plugin are not counted.
			if (plugin.IsUnlocked(this))
			{
				return;
			}
			try
			{
				var key = OpenProductKey(true);
				if (key == null)
				{
					return;
				}

				var  guidKey = $@"{{{plugin.PermissionId}}}".ToUpperInvariant();
				
			    // A missing value starts from MaxTrialUsages, so the first use writes
			    // MaxTrialUsages - 1, e.g. 5 becomes 4. The count never drops below 0 and is
			    // stored as a DWORD; registry errors are ignored.
			    int remaining = (int)key.GetValue(guidKey, plugin.MaxTrialUsages);
				if (remaining == 0)
				{
					// If we're already at 0 then do nothing
					return;
				}
				remaining--;
				if (remaining < 0)
				{
					remaining = 0;
				}
				else if (remaining > plugin.MaxTrialUsages)
				{
					remaining = plugin.MaxTrialUsages;
				}
				key.SetValue(guidKey, remaining, RegistryValueKind.DWord);
				key.Close();
			}
			catch
			{
			}
		}

		public virtual bool UseStagingHost => false;

		public UnlockHost UnlockHost =>
			UseStagingHost ? Security.UnlockHost.UseStagingHost : Security.UnlockHost.UseLiveHost;

        public void StartBackgroundTask(bool startTaskImmediately = false)
        {
            SubscriptionSupport.StartBackgroundTask(this, startTaskImmediately);
        }

        public static void ShutdownBackgroundTask()
        {
            SubscriptionSupport.ShutdownBackgroundTask(true);
        }
    }
}
