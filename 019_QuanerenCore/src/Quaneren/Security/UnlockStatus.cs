using System;
using System.Collections.ObjectModel;
using System.Linq;

using Quaneren.Security;

namespace Quaneren.Security 
{
    /// <summary>
    /// This class provides a simplified interface to the security status of the license.
    /// </summary>
    public sealed class UnlockStatus
    {
        /// <summary>
        /// Keeps the load status and id but carries no permissions and no end date, so every
        /// permission check returns false and nothing ever counts as expiring.
        /// </summary>
        internal UnlockStatus(PermissionStatus loadStatus, Guid unlockId)
        {
            LoadStatus = loadStatus;
            UnlockId = unlockId;
            UnlockVersion = null;

            _permissions = null;
            _unlockEndDate = null;
            _expiringPermissions = null;
            
            UnlockType = FullPurchase;
            SystemValidation = 0;
        }

        /// <summary>
        /// Without an unlock id this status always reads as an offline unlock, and HasValidUnlockId
        /// is false.
        /// </summary>
        internal UnlockStatus(PermissionStatus loadStatus)
        {
            LoadStatus = loadStatus;
            UnlockId = Guid.Empty;
            UnlockVersion = null;

            _permissions = null;
            _unlockEndDate = null;
            _expiringPermissions = null;

            UnlockType = FullPurchase;
            SystemValidation = 0;
        }

        /// <summary>
        /// The current date is captured only when the unlock is not a full purchase and has an end
        /// date; a full purchase never gets an end date, so it never expires.
        /// </summary>
        internal UnlockStatus(PermissionStatus loadStatus, Authorization authorization, DateTime? currentDate = null)
        {
            LoadStatus = loadStatus;
            UnlockId = authorization.UnlockId;
            UnlockVersion = authorization.Version;

            _permissions = authorization.Permissions;
            _expiringPermissions = authorization.ExpiringPermissions;

            UnlockType = authorization.UnlockType;

            SystemValidation = authorization.GetPalmPrint().SystemValidation;

            IsApplicationSubscription = authorization.IsApplicationSubscription;

            _currentDate = null;
            _unlockEndDate = null;

            if (UnlockType != FullPurchase && authorization.HasEndDate)
            {
                // Today's local midnight converted to UTC; callers can pass a fixed date instead
                // so the expiry checks give repeatable results.
                _currentDate = currentDate ?? (DateTime.Today.ToUniversalTime());
                _unlockEndDate = authorization.UnlockEndDate;
            }
        }

        /// <summary>
        /// Copies everything, including the disconnect day count, and optionally replaces only the
        /// system validation flags. IsApplicationSubscription is not copied and stays false.
        /// </summary>
        internal UnlockStatus(UnlockStatus original, byte? systemValidation = null)
        {
            LoadStatus = original.LoadStatus;
            UnlockId = original.UnlockId;
            UnlockVersion = original.UnlockVersion;

            _permissions = original._permissions;
            _expiringPermissions = original._expiringPermissions;

            UnlockType = original.UnlockType;

            SystemValidation = systemValidation ?? original.SystemValidation;
            
            _unlockEndDate = original._unlockEndDate;
            _currentDate = original._currentDate;
            _disconnectDays = original._disconnectDays;
        }

        /// <summary>
        /// Did the loader find a DLLO of any type? Even if the unlock was expired, this would be true.
        /// </summary>
        public bool IsUnlockApplied()
        {
            // Any status other than UnableToLoad counts as applied, including the expired states.
            return LoadStatus == PermissionStatus.UnableToLoad ? false : true;
        }

        /// <summary>
        /// Did the loader find a valid DLLO and did it's unique ID matched the current
        /// version of the software?
        /// </summary>
        public bool HasValidUnlockId => UnlockId != Guid.Empty;

        /// <summary>
        /// Did we find this in the list of standard rights given to the user?
        /// </summary>
        /// <param name="permissionId"></param>
        /// <param name="isFeatureSubscriptionBased"></param>
        /// <returns></returns>
        public bool HasPermission(Guid permissionId, out bool isFeatureSubscriptionBased)
        {
            // Permanent rights are checked first, so a permission found in both lists is reported
            // as not subscription based.
            if (_permissions?.Contains(permissionId) == true)
            {
                isFeatureSubscriptionBased = false;
                return true;
            }

            if (_expiringPermissions?.Contains(permissionId) == true)
            {
                isFeatureSubscriptionBased = true;
                return true;
            }

            isFeatureSubscriptionBased = false;
            return false;
        }

        /// <summary>
        /// Did the loader successfully process the DLLO and is the permission was either one of the full rights or was 
        /// within the subscription time frame.
        /// </summary>
        /// <param name="permissionGuid"></param>
        /// <returns>True or false</returns>
        public bool IsPluginAvailable(Guid permissionGuid)
        {
            // Any status other than Unlocked hides every plug-in, even ones held as permanent
            // rights.
            if (LoadStatus != PermissionStatus.Unlocked)
            {
                return false;
            }

            if (_permissions?.Contains(permissionGuid) == true)
            {
                return true;
            }

            // An expiring permission is usable only until the end date itself; the grace period
            // does not apply here.
            return (_expiringPermissions?.Contains(permissionGuid) == true && !HasSubscriptionExpired);
        }

        public bool IsPlugInAboutToExpire(Guid permissionGuid)
        {
            // If the entire unlock is expired forget it.
            if (LoadStatus == PermissionStatus.AppSubscriptionExpired)
            {
                return true;
            }

            // The plug-in is about to expire when it is held through the subscription list and the
            // end date is within five days.
            return (LoadStatus == PermissionStatus.Unlocked &&
                    _expiringPermissions?.Contains(permissionGuid) == true &&
                    IsSubscriptionAboutToExpire);
        }

        public bool HasPlugInExpired(Guid permissionGuid)
        {
            // If the entire unlock is expired forget it.
            if (LoadStatus == PermissionStatus.AppSubscriptionExpired)
            {
                return true;
            }

            return (LoadStatus == PermissionStatus.Unlocked &&
                    _expiringPermissions?.Contains(permissionGuid) == true &&
                    HasSubscriptionExpired);
        }

        public bool IsApplicationSubscription { get; }

        public bool HasEndDate => _unlockEndDate != null;

        public bool IsOfflineUnlock()
        {
            // Right now offline unlocks have the unlock id set to zero.
            // If this changes revamp how we check this.
            if (HasValidUnlockId == false)
            {
                return true;
            }

            // Manual Subscriptions are also considered 'offline'
            if (UnlockType == ManualSubscription)
            {
                return true;
            }

            return false;
        }

        public DateTime UnlockEndDate => _unlockEndDate ?? DateTime.MaxValue;

        // This is the date when we'll finally expire - i.e. add on 14 days grace period.
        public DateTime UnlockEndDateWithGrace => HasEndDate ? UnlockEndDate.AddDays(14) : DateTime.MaxValue;

        /// <summary>
        /// Example: with an end date of the 20th, renewal is flagged from the 13th onward. A null
        /// current date makes the comparison false.
        /// </summary>
        public bool DoesSubscriptionNeedRenewal => (HasEndDate) && _currentDate >= UnlockEndDate.AddDays(-7); // 7 days from the end date

        public bool ShouldUnlockUpdateShowDialog => (LoadStatus != PermissionStatus.Unlocked) || IsSubscriptionAboutToExpire || InternetConnectionWarning;

        public bool ShouldUnlockUpdateShowProgress => (LoadStatus != PermissionStatus.Unlocked) || IsSubscriptionAboutToExpire;

        /// <summary>
        /// The five-day window lies inside the seven-day renewal window, so a subscription that is
        /// about to expire always needs renewal too.
        /// </summary>
        public bool IsSubscriptionAboutToExpire => (HasEndDate) && _currentDate >= UnlockEndDate.AddDays(-5); // 5 days from the end date

        public bool HasSubscriptionExpired => (HasEndDate) && _currentDate >= UnlockEndDate; // the end date itself

        /// <summary>
        /// Example: with an end date of the 1st, this turns true on the 15th, which is 14 days
        /// later.
        /// </summary>
        public bool HasSubscriptionExpiredBeyondGraceDate => HasEndDate && _currentDate >= UnlockEndDateWithGrace;

        /// <summary>
        /// The day count is ignored when there is no end date, so a permanent unlock never raises
        /// this warning.
        /// </summary>
        public bool InternetConnectionWarning => HasEndDate && _disconnectDays != 0;

        public int InternetConnectionWarningDays => _disconnectDays;

        internal void SetInternetConnectionWarningDays(int remainingDays)
        {
            _disconnectDays = remainingDays;
        }

        public bool HasInternetConnectionIssue()
        {
            var hasInternetConnectionIssue = LoadStatus == PermissionStatus.UnableToConnectToInternet ||
                                             (LoadStatus == PermissionStatus.Unlocked && InternetConnectionWarning);
            // Offline unlocks are never reported as having a connection issue, whatever the load
            // status says.
            return (!IsOfflineUnlock() && hasInternetConnectionIssue);
        }

        public bool IsUnlockSiteReachable => PalmPrintTypes.IsUnlockSiteReachable(SystemValidation);

        public bool HasSystemBeenValidatedForSubscriptions => PalmPrintTypes.HasSystemBeenValidatedForSubscriptions(SystemValidation);

        public string GetUnlockEndDateAsText()
        {
            if (HasEndDate)
            {
                return DateTimeUtils.LocalDateString(UnlockEndDate);
            }

            return SecurityStrings.NoExpirationDate;
        }

        /// <summary>
        /// Indexed by the UnlockType byte constants below, so this order must match them.
        /// ManualSubscription (5) shares the subscription text.
        /// </summary>
        private static readonly string[] UnlockTypes = new[]
        {
            SecurityStrings.UnlockTypeFullPurchase,
            SecurityStrings.UnlockTypeSubscription,
            SecurityStrings.UnlockTypeBetaProgram,
            SecurityStrings.UnlockTypeTrialPeriod,
            SecurityStrings.UnlockTypeAcademicPurchase,
            SecurityStrings.UnlockTypeSubscription
        };

        public static string UnlockTypeToString(byte unlockType, byte unknownDefault)
        {
            // An out-of-range type falls back to the default. If the default is also out of range,
            // index 0 (full purchase) is used, so this never throws.
            if (unlockType >= UnlockTypes.Length)
            {
                if (unknownDefault >= UnlockTypes.Length)
                {
                    unknownDefault = 0;
                }

                unlockType = unknownDefault;
            }

            return UnlockTypes[unlockType];
        }

        public string UnlockTypeToString()
        {
            // If the code was fed an unknown type this code assumes that it is a 
            // subscription type. 
            byte unknownDefault = HasEndDate ? (byte)1 : (byte)0;
            return UnlockTypeToString(UnlockType, unknownDefault);
        }

        public string GetSubscriptionExpirationDescription()
        {
            // Don't throw an exception here if they are missing, just
            // handle things gracefully.
            if (!HasEndDate || _currentDate == null)
            {
                return string.Empty;
            }

            // Basically we only get on check if we are first triggering the expire dialog.
            // Then, this code needs to handle two situations - subscription being deleted or
            // datalocking being triggered. Because this runs during an expire code trigger,
            // only one at any given time.

            if (IsApplicationSubscription)
            {
                // Application subscriptions fail completely after the grace period expires,
                // while Plug-Ins fail immediately on the expiration date, aka "HasSubscrptionExpired".
                if (HasSubscriptionExpiredBeyondGraceDate)
                {
                    return String.Format(SecurityStrings.UnlockDescriptionSubscriptionExpired, UnlockTypeToString());
                }

                if (HasSubscriptionExpired)
                {
                    return String.Format(SecurityStrings.UnlockDescriptionSubscriptionExpiredButActivated, UnlockTypeToString(), DateTimeUtils.LocalDateString(UnlockEndDateWithGrace));
                }
            }
            else if (HasSubscriptionExpired)
            {
                // Plugins Subscriptions fail immediately on the expiration date, aka "HasSubscrptionExpired".
                return String.Format(SecurityStrings.UnlockDescriptionPluginSubscriptionExpired, UnlockTypeToString());
            }

            // TimeSpan.Days drops partial days and the value is clamped at zero. An end date 36
            // hours away therefore gives 1, which reads as "tomorrow".
            var daysLeft = Math.Max(0, UnlockEndDate.Subtract(_currentDate.Value).Days);

            if (daysLeft == 0)
            {
                return String.Format(SecurityStrings.UnlockDescriptionSubscriptionExpiringToday, UnlockTypeToString());
            }

            if (daysLeft == 1)
            {
                return String.Format(SecurityStrings.UnlockDescriptionSubscriptionExpiringTomorrow, UnlockTypeToString());
            }

            return String.Format(SecurityStrings.UnlockDescriptionSubscriptionExpiring, UnlockTypeToString(), daysLeft);
        }

        public (string status, string description) PermissionToString(string pluginName, Guid permissionGuid)
        {
            // For the application itself, the unlock type's text is used as the display name
            // instead of the name passed in.
            if (permissionGuid == Authorization.ApplicationRightsId)
            {
                pluginName = UnlockTypeToString();
            }

            // Check to see if the license has an expiration date, if it does and the permission was in
            // the temporary list - post the subscription message
            var hasExpirationDate = HasEndDate;
            var permissionExpires = (_expiringPermissions?.Contains(permissionGuid) == true);

            // Subscription permissions whose status is neither expired, expiring nor Unlocked fall
            // through to the general checks below.
            if (hasExpirationDate && permissionExpires)
            {
                if (HasSubscriptionExpired)
                {
                    return (string.Empty,
                        string.Format(SecurityStrings.UnlockStatusSubscriptionExpiredOn,
                        pluginName, GetUnlockEndDateAsText()));
                }
                else if (IsSubscriptionAboutToExpire)
                {
                    return (SecurityStrings.UnlockStatusActivated,
                        string.Format(SecurityStrings.UnlockStatusSubscriptionExpiringOn,
                        pluginName, GetUnlockEndDateAsText()));
                }
                else if (LoadStatus == PermissionStatus.Unlocked)
                {
                    return (SecurityStrings.UnlockStatusActivated,
                        string.Format(SecurityStrings.UnlockStatusSubscriptionValidUntil,
                        pluginName, GetUnlockEndDateAsText()));
                }
            }

            var isFeatureSubscriptionBased = false;
            if (HasPermission(permissionGuid, out isFeatureSubscriptionBased) == false)
            {
                return (string.Empty,
                    string.Format(SecurityStrings.UnlockStatusPluginHasNotBeenActivated,
                    pluginName));
            }

            // The whole application subscription has expired, so even permanently held rights are
            // reported as expired on the end date.
            if (LoadStatus == PermissionStatus.AppSubscriptionExpired)
            {
                return (string.Empty,
                    string.Format(SecurityStrings.UnlockStatusSubscriptionExpiredOn,
                    pluginName, GetUnlockEndDateAsText()));
            }

            // Reached when the permission is held but the load status is not Unlocked.
            if (IsPluginAvailable(permissionGuid) == false)
            {
                return (string.Empty,
                    string.Format(SecurityStrings.UnlockStatusPluginHasNotBeenActivated,
                    pluginName));
            }

            return (SecurityStrings.UnlockStatusActivated, string.Empty);
        }

        public readonly Guid UnlockId;
        public readonly PermissionStatus LoadStatus;
        /// <summary>
        /// Null when the status was not built from an authorization.
        /// </summary>
        public readonly UnlockVersion? UnlockVersion;

        // There are two types of permissions - rights that don't change
        // and those that expire with a subscription.
        private readonly ReadOnlyCollection<Guid> _permissions;
        private readonly ReadOnlyCollection<Guid> _expiringPermissions;

        // If this is null nothing in this unlock expires.
        private readonly DateTime? _unlockEndDate;

        /// <summary>
        /// Null whenever _unlockEndDate is null; the expiry properties rely on HasEndDate being
        /// checked first.
        /// </summary>
        private readonly DateTime? _currentDate;

        public readonly byte UnlockType;

        // Bitflag field that tracks system validation state
        public readonly byte SystemValidation;

        // The number of days the attached system has gone without connecting to the
        // Unlock Update Cloud; if 0, or there's no end date, nothing is expiring.
        // Normally should be zero.
        private int _disconnectDays;

        // Crap, should have used an enum.
        public const byte FullPurchase = 0;
        /// <summary>
        /// These values index the UnlockTypes table, so new values must be added there in the same
        /// order.
        /// </summary>
        public const byte Subscription = 1;
        public const byte BetaProgram = 2;
        public const byte TrialPeriod = 3;
        public const byte Academic = 4;
        public const byte ManualSubscription = 5;

        // We need time between our unlock update checkes.
        private DateTime _lastUnlockUpdateCheckTime = DateTime.MinValue;
    }
}
