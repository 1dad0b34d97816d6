using System;
using System.Collections.Generic;
using System.DirectoryServices.ActiveDirectory;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Quaneren.Security
{
    /// <summary>
    /// Holds at most one background subscription task, in _backgroundTask. Subscription data lives
    /// in an INI file named after the unlock file with .info appended.
    /// </summary>
    public static class SubscriptionSupport
    {
        #region WinAPI Utilties (GetPrivateProfileString, WritePrivateProfileString)

        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string value, string filePath);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string defaultVal, StringBuilder retVal, int size, string filePath);

        #endregion

        #region Constants

        // NOTE: DO NOT CHANGE THE SYSTEM VALIDATION FLAGS!!!!
        //       If you do, it will effectively invalidate all unlock files using the existing flags.
        //       It would also invalidate subscriptions using the wrong flags.
        //       There may be a strong reason to change the flags at  some point in time but have to think long and hard about all the
        //       consequences.  Probably need to change the version of unlock as well as additional code and flags to support the
        //       new design.  ALL SUPPORTED VERSIONS OF CODE WOULD NEED TO APPLY.

        public const int MaxInternetDownDays = 4;      // Allowed to go four days before system turns off (Was suppose to be six when we first designed this)
        public const int GraceInternetDownDays = 1;    // 24 hours to work offline if INTERNET is down for more than four days (user gets a total of five days to re-validate)
        public const int GraceDays = 14;               // grace period allowed for Subscription expiration dates
        public const int SubscriptionRenewDays = 7;
        public const int SubscriptionWarningDays = 5;

        // UDP = User Datagram Protocol used for Network Time Protocol
        private const int DtsPort = 123;

        // values used for all web requests
        private const string LiveHost = "unlock";
        private const string StagingHost = "unlock_dev";
        private const string SeverHost = ".licensing.example";
        private const string ApiPath = "api/unlocks/";
        private const string RenewCmd = "update";
        private const string DeactivateCmd = "revoke";
        private const string UpgradeCmd = "upgrade";
        private const string ActivateCmd = "create";

        public const string UnlockIdHeader = "Unlock-ID";
        public const string ActivationKeyHeader = "Activation-Key";
        public const string ErrorCodesHeader = "Error-Code";

        // appSettings key holding the root URL of the unlock server (e.g. http://127.0.0.1:8080/)
        public const string UnlockServerSetting = "UnlockServer";


        // timeout constants
        private const int ShortConnectTimeoutMs = 1000;                  // time in milliseconds to allow for a connection
        private const int ConnectTimeoutMs = 10000;                      // time in milliseconds to allow for a connection
        private const int ReadWriteTimeoutMs = 120000;                   // two minute timeout for read and write connections
        private const int VeryShortPingTimeoutMs = ShortConnectTimeoutMs; // time to wait for a very short timeout 
        private const int ShortPingTimeoutMs = 2000;                     // time to wait for a short ping timeout 
        private const int RegularDomainTimeoutMs = 20000;                // time to allow server to respond (for regular internet timeout)
        private const int RegularInternetTimeoutMs = 60000;              // time to allow server to respond (for regular internet timeout)
        private const int MaxAutoUnlockUpdateAttempts = 3;               // the maximum number of times to attempt to perform a non-user initiated update of the Unlock (for example renewal)

        /// <summary>
        /// Also the age after which the auto-update attempt count is reset.
        /// </summary>
        public const int UnlockUpdateCheckIntervalDays = 7;  // the number of days, since the last successful check, to wait before attempting a update check

        // extension for the Subscription data file
        private const string InfoExtension = ".info";

        // .ini file section name and keys used for the subscription data
        private const string SubscriptionSection = "Subscriptions";
        private const string SystemValidationKey = "SystemValidation";
        private const string AutoUpgradeKey = "AutoUpgrade";
        private const string AutoUnlockUpdatesAttemptedKey = "AutoUnlockUpdatesAttempted";
        private const string LastAutoUnlockUpdateAttemptKey = "AutoUnlockUpdateLastAttempt";
        private const string LastAutoUnlockUpdateSuccessfulCheckKey = "AutoUnlockUpdateLastSuccessfulCheck";

        // registry key holding the Windows date/time servers
        private const string WindowsDateTimeServersKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\DateTime\\Servers";

        // background task values
        private const string LogTag = "[Subscription]";
        /// <summary>
        /// 240000 ms is the 4 minutes named in WaitTimeoutStr, which is used only for logging; keep
        /// the two in step.
        /// </summary>
        private const int WaitTimeout = 240000;
        private const string WaitTimeoutStr = "4 Minutes";

        #endregion

        #region Support methods

        /// <summary>
        /// Test if the given Domain is "alive". If there are connection issues then return false.
        /// </summary>
        /// <returns>true means the Domain is available, otherwise return false (not available).</returns>
        /// <param name="uri">A valid Uri to a web site.  Typically BuildUrlPathForCommand()</param>
        /// <param name="timeoutMs">Timeout (in milliseconds) to wait for a connection request</param>
        public static bool IsDomainAlive(Uri uri, int timeoutMs, CancellationToken? cancelToken = null)
        {
            // A refused connection also signals the wait handle. EndConnect then throws and the
            // catch returns false.
            try
            {
                // Only a TCP connection to the host and port is attempted, with no HTTP request;
                // an https root without a port uses 443.
                using (var client = new TcpClient())
                {
                    // Make the request
                    var ar = client.BeginConnect(uri.Host, uri.Port, null, null);

                    // Wait for the response
                    bool bConnectOk = cancelToken == null
                        ? ar.AsyncWaitHandle.WaitOne(timeoutMs)
                        : WaitHandle.WaitAny(new WaitHandle[] { ar.AsyncWaitHandle, cancelToken.Value.WaitHandle }, timeoutMs) == 0;

                    // make sure the connection is closed
                    if (bConnectOk) { client.EndConnect(ar); }

                    return bConnectOk;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Tries to delete the file, ignoring exceptions
        /// </summary>
        public static bool DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);

                // Also true when the file was not there.
                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// TryS to DeleteS the file specific file and waits until it's been deleted
        /// </summary>
        /// <param name="path">full path of the file</param>
        internal static bool DeleteFileAndWait(string path, bool throwException = false)
        {
            try
            {
                if (!File.Exists(path)) return true;

                File.Delete(path);

                int retryCount = 1;

                while (File.Exists(path))
                {
                    retryCount++;

                    // Polls every 50 ms. After 200 polls, about 10 seconds, an IOException is
                    // raised; it becomes a false return unless throwException is set.
                    Thread.Sleep(50);

                    if (retryCount > 200)
                    {
                        throw new IOException(string.Format(SecurityStrings.UnableToDeleteFile, path));
                    }
                }

                return true;
            }
            catch
            {
                if (throwException) throw;
            }

            return false;
        }

        /// <summary>
        /// Gets a timeout reference for the given validation timeout.
        /// </summary>
        /// <param name="timeoutType">TimeoutType enum which represents the type of timeout to use</param>
        /// <param name="veryShortTime">This is generally a ping of the localhost</param>
        /// <param name="shortTime">This is a ping for an external internet connection</param>
        /// <param name="regularTime">This is a domain or DTS returning a date/time</param>
        /// <returns>an integer which represents a milliseconds timeout value</returns>
        private static int GetTimeout(TimeoutType timeoutType, int veryShortTime, int shortTime, int regularTime)
        {
            switch (timeoutType)
            {
                // UseNoInternet shares the very short value; unknown types fall back to the
                // regular value.
                case TimeoutType.UseNoInternet:
                case TimeoutType.VeryShortTimeout:
                return veryShortTime;

                case TimeoutType.ShortTimeout:
                return shortTime;

                case TimeoutType.RegularTimeout:
                return regularTime;

                default:
                return regularTime;
            }
        }

        /// <summary>
        /// Deletes the SubscriptionInfo (the .info file that goes along with the unlock provided to the customer)
        /// </summary>
        private static void DeleteSubscriptionInfo(RightsManagementBase rights)
        {
            DeleteFile(rights.UnlockFilePath + InfoExtension);
        }

        /// <summary>
        /// Returns true if the subscription data file exists.
        /// </summary>
        public static bool SubscriptionInfoExists(RightsManagementBase rights)
        {
            return File.Exists(rights.UnlockFilePath + InfoExtension);
        }

        /// <summary>
        /// Save a single value to the subscription data file.
        /// If the subscription data file does not exist then the file will be created. Otherwise the value will be saved into the file.
        /// </summary>
        /// <param name="rights">UnlockSubscription representing the current unlock</param>
        /// <param name="key">a valid key/string representing the section key</param>
        /// <param name="value">the string value to save, or null to remove the key</param>
        public static void SaveSubscriptionValue(RightsManagementBase rights, string key, string value)
        {
            // The data is an INI file next to the unlock file; every value lives in the
            // Subscriptions section.
            var filePath = rights.UnlockFilePath + InfoExtension;
            // ReSharper disable once UnusedVariable
            var dwReturned = WritePrivateProfileString(SubscriptionSection, key, value, filePath);
        }

        /// <summary>
        /// Saves the system validation value to the subscription file as a hexadecimal string
        /// </summary>
        public static void SaveSystemValidationToDisk(RightsManagementBase rights, byte systemValidation)
        {
            // Written as two hex digits; for example, 12 becomes "0C".
            // LoadSystemValidationFromDisk parses it back as hex.
            string sysValHex = systemValidation.ToString("X2");
            SaveSubscriptionValue(rights, SystemValidationKey, sysValHex);
        }

        /// <summary>
        /// Saves to disk that we have already tried to auto upgrade this unlock.  This way we don't prompt the user
        /// to auto upgrade their unlock every time they start the app
        /// </summary>
        /// <param name="rights">The rights</param>
        /// <param name="triedAutoUpgrade">pass true to indicate to the user that auto-upgrade has failed</param>
        public static void SaveAutoUpgradeTriedToDisk(RightsManagementBase rights, bool triedAutoUpgrade = true)
        {
            SaveSubscriptionValue(rights, AutoUpgradeKey, triedAutoUpgrade ? "Tried" : null);
        }

        /// <summary>
        /// Load a single value from the subscription data file.
        /// </summary>
        /// <returns>if the subscription data file does not exist or the entry is not valid, then defaultVal is returned, otherwise the found value is returned.</returns>
        public static string LoadSubscriptionValue(RightsManagementBase rights, string key, string defaultVal)
        {
            // The buffer holds 255 characters including the terminator, so longer values come back
            // cut to 254.
            var sb = new StringBuilder(255);
            var filePath = rights.UnlockFilePath + InfoExtension;
            // ReSharper disable once UnusedVariable
            var dwReturned = GetPrivateProfileString(SubscriptionSection, key, defaultVal, sb, 255, filePath);

            return sb.ToString();
        }

        /// <summary>
        /// Gets the system validation value from the subscription file. If it doesn't exist, it returns 255
        /// </summary>
        public static byte LoadSystemValidationFromDisk(RightsManagementBase rights)
        {
            // 255 is returned both when the file is missing and when the value is empty or not
            // hex.
            if (!SubscriptionInfoExists(rights)) return 255;

            var sysVal = LoadSubscriptionValue(rights, SystemValidationKey, string.Empty);
            int iSysVal;
            // The cast keeps only the low byte; for example, "1FF" parses to 511 and comes back as
            // 255.
            if (!string.IsNullOrEmpty(sysVal)
                && Int32.TryParse(sysVal, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out iSysVal))
            {
                // we loaded it correctly
                return (byte) iSysVal;
            }

            return 255;
        }

        /// <summary>
        /// Returns whether we have already tried to auto upgrade this unlock.  
        /// This way we don't prompt the user to auto upgrade their unlock every time they start the app
        /// </summary>
        public static bool LoadAutoUpgradeTriedFromDisk(RightsManagementBase rights)
        {
            if (!SubscriptionInfoExists(rights)) return false;

            var tried = LoadSubscriptionValue(rights, AutoUpgradeKey, string.Empty);
            // Any non-empty value counts as tried, not only "Tried".
            return !string.IsNullOrEmpty(tried);
        }

        /// <summary>
        /// Increments the number of attempts the software made at performing an Unlock Update
        /// </summary>
        public static void IncrementAutoUnlockUpdatesAttemptedCountToDisk(RightsManagementBase rights)
        {
            // The load can clear a stale count before it is incremented, so the stored value
            // restarts at 1 after the interval.
            var attemptCount = LoadAutoUnlockUpdatesAttemptedCountFromDisk(rights) + 1;

            SaveSubscriptionValue(rights, AutoUnlockUpdatesAttemptedKey, attemptCount.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the number of attempts the software made at performing an Unlock Update
        /// </summary>
        public static int LoadAutoUnlockUpdatesAttemptedCountFromDisk(RightsManagementBase rights)
        {
            if (!SubscriptionInfoExists(rights)) return 0;

            // if it has been more than 7 days, reset it to zero
            var lastAttempt = LoadLastAutoUnlockUpdateAttemptFromDisk(rights);
            // A missing or unreadable attempt time reads as DateTime.MinValue, which is always
            // older than the interval, so the count is cleared in that case too.
            if (lastAttempt < DateTime.UtcNow.AddDays(-UnlockUpdateCheckIntervalDays))
            {
                ClearAutoUnlockUpdatesAttemptedCountFromDisk(rights);
            }

            // After a clear the key is gone and the parse fails, giving 0.
            if (!Int32.TryParse(LoadSubscriptionValue(rights, AutoUnlockUpdatesAttemptedKey, string.Empty),
                                NumberStyles.Integer, CultureInfo.InvariantCulture, out var attemptCount))
            {
                return 0;
            }

            return attemptCount;
        }

        /// <summary>
        /// Clears (resets to zero) the number of attempts the software made at performing an Unlock Update
        /// </summary>
        public static void ClearAutoUnlockUpdatesAttemptedCountFromDisk(RightsManagementBase rights)
        {
            SaveSubscriptionValue(rights, AutoUnlockUpdatesAttemptedKey, null);
        }

        /// <summary>
        /// Whether there are any more automatic update attempts left
        /// </summary>
        public static bool AreAutoUnlockUpdateAttemptsRemaining(RightsManagementBase rights)
        {
            // With MaxAutoUnlockUpdateAttempts at 3, counts 0 to 2 allow another attempt.
            return LoadAutoUnlockUpdatesAttemptedCountFromDisk(rights) < MaxAutoUnlockUpdateAttempts;
        }

        /// <summary>
        /// Saves this date time as the last time the app attempted to perform an automatic update of the Unlock
        /// </summary>
        public static void SaveLastAutoUnlockUpdateAttemptToDisk(RightsManagementBase rights, DateTime dateTime)
        {
            // Stored as local time in round-trip format, which includes the UTC offset. Loading
            // and converting back to UTC restores the same instant.
            SaveSubscriptionValue(rights, LastAutoUnlockUpdateAttemptKey, dateTime.ToLocalTime().ToString("o"));
        }

        /// <summary>
        /// Returns the last time the app attempted to perform an automatic update of the Unlock. Returns DateTime.MinValue if it
        /// does not exist.
        /// </summary>
        public static DateTime LoadLastAutoUnlockUpdateAttemptFromDisk(RightsManagementBase rights)
        {
            if (!SubscriptionInfoExists(rights)) return DateTime.MinValue;

            var fromDisk = LoadSubscriptionValue(rights, LastAutoUnlockUpdateAttemptKey, string.Empty);
            if (string.IsNullOrWhiteSpace(fromDisk)) return DateTime.MinValue;
            if (!DateTime.TryParse(fromDisk, out var res)) return DateTime.MinValue;
            // Converted to UTC to match the DateTime.UtcNow comparisons made by callers.
            return res.ToUniversalTime();
        }

        /// <summary>
        /// the last time the autounlockupdate successfully checked with the server
        /// </summary>
        public static void SaveLastAutoUnlockUpdateSuccessfulCheckToDisk(RightsManagementBase rights, DateTime dateTime)
        {
            SaveSubscriptionValue(rights, LastAutoUnlockUpdateSuccessfulCheckKey,  dateTime.ToLocalTime().ToString("o"));
        }

        /// <summary>
        /// Returns the last time the autounlockupdate successfully checked with the server. Returns DateTime.MinValue if it
        /// does not exist.
        /// </summary>
        public static DateTime LoadLastAutoUnlockUpdateSuccessfulCheckFromDisk(RightsManagementBase rights)
        {
            if (!SubscriptionInfoExists(rights)) return DateTime.MinValue;

            var fromDisk = LoadSubscriptionValue(rights, LastAutoUnlockUpdateSuccessfulCheckKey, string.Empty);
            if (string.IsNullOrWhiteSpace(fromDisk)) return DateTime.MinValue;
            if (!DateTime.TryParse(fromDisk, out var res)) return DateTime.MinValue;
            return res.ToUniversalTime();
        }

        /// <summary>
        /// Determines whether the given Unlock needs a Auto Unlock update (i.e. check if there is a renewed version of the Unlock
        /// available for download)
        /// </summary>
        /// <param name="rights">The rights</param>
        /// <returns>whether an auto update check is needed</returns>
        public static bool UnlockNeedsAutoUpdateCheck(RightsManagementBase rights)
        {
            var unlock = rights.GetUnlock();

            if (unlock.IsOfflineUnlock())
            {
                // Devices that can't access the internet don't need to check for Unlock renewals
                return false;
            }

            var unlockStatus = rights.GetUnlockStatus();

            // A FIPS decryption error asks for a check ahead of all the eligibility tests below.
            if (unlockStatus == PermissionStatus.FipsEnabledDecryptionError)
            {
                return true;
            }

            if(unlockStatus != PermissionStatus.Unlocked || 
               unlock.InternetConnectionWarning              ||
               unlock.DoesSubscriptionNeedRenewal)
            {
                // if the unlock is invalid or has a new unlock available or the unlock is expiring soon, then the unlock is not elgible for a auto-renewal
                return false;
            }

            //  we always check the Unlock 4 to keep up with changes in the renewal process.
            if (unlock.UnlockVersion == UnlockVersion.Unlock4) return true;

            var lastCheck = LoadLastAutoUnlockUpdateSuccessfulCheckFromDisk(rights);
            // The MinValue from a missing record makes this true.
            var shouldCheck = lastCheck < DateTime.UtcNow.AddDays(-UnlockUpdateCheckIntervalDays);

            return shouldCheck;
        }

        /// <summary>
        /// Without a token the blocking Send is used and its exceptions reach the caller. With a
        /// token, Unknown comes back when no reply arrived.
        /// </summary>
        public static IPStatus PingWithCancel(string hostNameOrAddress, int timeoutMs, CancellationToken? cancelToken)
        {
            using (var tmpPing = new Ping())
            {
                if (cancelToken == null)
                {
                    var pingReply = tmpPing.Send(hostNameOrAddress, timeoutMs);
                    return pingReply?.Status ?? IPStatus.Unknown;
                }

                var pingResponse = new PingResponse();
                tmpPing.PingCompleted += pingResponse.PingCompletedCallback;
                tmpPing.SendPingAsync(hostNameOrAddress, timeoutMs);

                // WaitAny returns 0 only when the ping callback signalled. A timeout or
                // cancellation gives another value, and the ping is then cancelled.
                if (WaitHandle.WaitAny(new WaitHandle[] {pingResponse.PingComplete, cancelToken.Value.WaitHandle}, timeoutMs) != 0)
                {
                    // Cancel the ping on a separate task so a hanging ping API does not block this call.
                    // We're really just doing this to make sure the ping returns quickly.  If**IF** it doesn't return
                    // quickly, we don't want our task to end up returning a Task<IPStatus> that never gets completed.
                    // at  the very least it could leak memory, stall application shutdown, block processor thread, etc...
                    var taskPing = tmpPing;
                    var pingCancelTask = Task.Factory.StartNew(() => taskPing.SendAsyncCancel());
                    // TaskStatus values from RanToCompletion onward are the final ones
                    // (RanToCompletion, Canceled, Faulted). This therefore polls every 100 ms
                    // until the cancel task has ended in any way.
                    while (pingCancelTask.Status < TaskStatus.RanToCompletion)
                    {
                        Thread.Sleep(100);
                    }
                }

                // Stays Unknown when the callback got a null reply or never ran.
                return pingResponse.Status;
            }
        }

        /// <summary>
        /// Collects the asynchronous ping result; the callback sets Status before signalling
        /// PingComplete.
        /// </summary>
        private class PingResponse
        {
            public IPStatus Status = IPStatus.Unknown;
            public readonly AutoResetEvent PingComplete = new AutoResetEvent(false);

            public void PingCompletedCallback(object sender, PingCompletedEventArgs e)
            {
                if (e.Reply != null)
                {
                    Status = e.Reply.Status;
                }

                PingComplete.Set();
            }
        }

        /// <summary>
        /// Returns the computer system date and time, normalized to UTC, which is obtained from the attached domain
        /// </summary>
        /// <param name="timeoutType">Normal is for waiting for a server to respond.  VeryShort is for a localHost server</param>
        /// <param name="domainDateTime">date/time that is returned by the attached domain controller (server)</param>
        /// <returns>a DomainType that represents the type of domain</returns>
        internal static DomainType GetDomainDateTime(TimeoutType timeoutType, out DateTime domainDateTime, CancellationToken? cancelToken = null)
        {
            domainDateTime = DateTime.MinValue;
            var hasDomain = string.Empty;

            try
            {
                // Do we have a domain
                hasDomain = IPGlobalProperties.GetIPGlobalProperties().DomainName;

                // An empty domain name means the machine is not joined, which is reported as
                // NoDomain rather than DomainInactive.
                if (string.IsNullOrEmpty(hasDomain))
                {
                    return DomainType.NoDomain;
                }

                // Do we have a domain but everything is turned off
                if (!SystemInfo.AnyNetworkInterfaceCardsActive())
                {
                    return DomainType.DomainInactive;
                }

                if (cancelToken?.IsCancellationRequested == true)
                {
                    return DomainType.DomainInactive;
                }

                // Is the attached domain even available
                var timeout = GetTimeout(timeoutType, VeryShortPingTimeoutMs, ShortPingTimeoutMs, RegularDomainTimeoutMs);
                // The ping goes to the domain name itself. Any status other than Success ends here
                // without contacting the directory.
                var statusCode = PingWithCancel(hasDomain, timeout, cancelToken);

                if (statusCode != IPStatus.Success)
                {
                    // ok,  we are connected to a domain, but we can't see the domain controller
                    return DomainType.DomainInactive;
                }

                // can we get the time from the domain
                var context = new DirectoryContext(DirectoryContextType.Domain, hasDomain);
                var domain = System.DirectoryServices.ActiveDirectory.Domain.GetDomain(context);

                if (cancelToken?.IsCancellationRequested == true)
                {
                    return DomainType.DomainInactive;
                }

                // Asks specifically for a controller that serves time. A failure throws and lands
                // in the catch as DomainInactive, since the domain name is known by then.
                var server = domain.FindDomainController(LocatorOptions.TimeServerRequired);

                // convert the returned date and time to UTC date/time
                domainDateTime = ConvertTimeToUtc(server.CurrentTime);

                // we have everything we need, no reason to go search the internet at any time
                return DomainType.DomainActive;
            }
            catch
            {
                // Otherwise eat the exception and return NoDomain 
                return string.IsNullOrEmpty(hasDomain) ? DomainType.NoDomain : DomainType.DomainInactive;
            }
        }

        /// <summary>
        /// Handles the Network Time Protocol response for the asynchronous call
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private static void GetUdpDtsDateTime(IAsyncResult ar)
        {
            var i = (InternetDateTime)ar.AsyncState;

            // If the client is null, then this server timed out
            if (i.Client == null) return;

            // if cancelled due to another successful DTS, ignore it here
            if (i.TaskComplete.WaitOne(0)) return;

            try
            {
                var endPoint = new IPEndPoint(IPAddress.Any, DtsPort);

                // EndReceive throws once the socket is closed or the receive failed. The catch
                // below then counts this server as finished.
                var receiveBuffer = i.Client.EndReceive(ar, ref endPoint);

                // Bytes 40 to 47 of the reply are the transmit timestamp as the time protocol
                // defines it: 32 bits of seconds since the start of 1900, then a 32-bit binary
                // fraction.
                ulong intPart = ((ulong)receiveBuffer[40] << 24) | ((ulong)receiveBuffer[41] << 16) | ((ulong)receiveBuffer[42] << 8) | receiveBuffer[43];
                ulong fractPart = ((ulong)receiveBuffer[44] << 24) | ((ulong)receiveBuffer[45] << 16) | ((ulong)receiveBuffer[46] << 8) | receiveBuffer[47];
                // Fraction to milliseconds: a fractPart of 0x80000000 gives 0x80000000 * 1000 /
                // 0x100000000 = 500 ms. Both products fit in a ulong because each part is below
                // 2^32.
                ulong milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

                // The base DateTime has Unspecified kind. The caller's ConvertTimeToUtc decides
                // whether the value is taken as UTC or as local time.
                i.DtsDateTime = new DateTime(1900, 1, 1).AddMilliseconds((long)milliseconds);
                i.TaskComplete.Set();  // tell the main thread to wait no longer, we got a response
            }
            catch
            {
                // _dtsClientCount starts at the number of servers. When the last one fails, the
                // shared event is set so the main thread stops waiting early, with no DtsDateTime
                // set.
                if (_dtsClientCount > 0)
                {
                    _dtsClientCount = (_dtsClientCount - 1);
                    if (_dtsClientCount == 0)
                    {
                        i.TaskComplete.Set();  // tell the main thread to wait no longer, we may not get a response
                    }
                }
            }
        }

        private class InternetDateTime
        {
            public string ServerName;
            public UdpClient Client;
            public DateTime? DtsDateTime;
            public AutoResetEvent TaskComplete;
        }

        // ReSharper disable once InconsistentNaming
        private static int _dtsClientCount;

        /// <summary>
        /// Returns the computer system date and time, normalized to UTC, which is obtained from the internet
        /// </summary>
        /// <param name="timeoutType">Normal is for waiting for a server to respond.  VeryShort is for a localHost server</param>
        // ReSharper disable once InconsistentNaming
        internal static DateTime? GetInternetDateTime(string[] dtServers, TimeoutType timeoutType, CancellationToken? cancelToken = null)
        {
            // no point in going forward if we don't have a registry path for time server path
            if (dtServers == null || dtServers.Length == 0)
            {
                return null;
            }

            var internetDateTimes = new List<InternetDateTime>();

            try
            {
                var abortCommand = new AutoResetEvent(false);
                // Reset for this query; the callbacks decrement it as servers fail.
                _dtsClientCount = dtServers.Length;
                var timeout = GetTimeout(timeoutType, VeryShortPingTimeoutMs, ConnectTimeoutMs, RegularInternetTimeoutMs);

                // set the sendBuffer to everything zero except the leading zero (0x1B)
                var sendBuffer = new Byte[48];
                sendBuffer[0] = 0x1B;

                // loop through all the Windows DTS servers
                foreach (var serverName in dtServers)
                {
                    if (abortCommand.WaitOne(0)) break;  // if DTS returned a valid value already, then break the loop and don't send it to anyone else

                    var i = new InternetDateTime();
                    internetDateTimes.Add(i);
                    i.ServerName = serverName;
                    // All servers share one event, so the first reply, or the last failure, ends
                    // the wait for every server.
                    i.TaskComplete = abortCommand;
                    i.Client = new UdpClient();

                    // connect to the DTS server asynchronously
                    i.Client.Client.ReceiveTimeout = timeout;
                    // A name that does not resolve throws here. The outer catch then returns null
                    // without asking the remaining servers.
                    i.Client.Send(sendBuffer, sendBuffer.Length, serverName, DtsPort);
                    i.Client.BeginReceive(GetUdpDtsDateTime, i);
                }

                // Let's create a wait/array of all the wait handles, so we can wait for the DTS or another task to report back
                var waitHandles = new List<WaitHandle>();
                // Index 0 is the shared event and index 1 the cancellation handle. The checks
                // after cleanup rely on this order.
                waitHandles.Add(abortCommand);
                if (cancelToken != null) waitHandles.Add(cancelToken.Value.WaitHandle);

                // now wait for someone to tell us that they have a response
                var waitResponse = WaitHandle.WaitAny(waitHandles.ToArray(), timeout);

                // ok, we either timed out, or we got a response.  either way, close all the connections
                DateTime? readableDateTime = null;
                // ReSharper disable once LoopCanBePartlyConvertedToQuery
                foreach (var i in internetDateTimes)
                {
                    try
                    {
                        // Any result is read before closing, since closing makes pending callbacks
                        // fail.
                        if (i.DtsDateTime.HasValue) readableDateTime = i.DtsDateTime;

                        // If the client is defined, shut it down
                        if (i.Client != null)
                        {
                            i.Client.Client.Shutdown(SocketShutdown.Both);
                            i.Client.Close();
                            i.Client = null;
                        }
                    }
                    catch
                    {
                        i.Client = null;
                    }
                }

                if (waitResponse == WaitHandle.WaitTimeout)
                {
                    // we timed out, there were no valid responses
                    return null;
                }

                if (waitResponse > 0)
                {
                    // we were cancelled, there were no valid responses
                    return null;
                }

                // Index 0 is also signalled when every server failed; then no DtsDateTime was set
                // and null is returned.
                if (readableDateTime != null)
                {
                    return ConvertTimeToUtc(readableDateTime.Value);
                }

                // user aborted the DTS retrieval
                return null;
            }
            catch
            {
                // Something has gone very, very wrong if we end up here.
                return null;
            }
        }

        /// <summary>
        /// Returns the computer system date and time, normalized to UTC, which is obtained from the internet
        /// </summary>
        /// <param name="timeoutType">Normal is for waiting for a server to respond.  VeryShort is for a localHost server</param>
        public static DateTime? GetInternetDateTime(TimeoutType timeoutType, CancellationToken? cancelToken = null)
        {
            return GetInternetDateTime(GetWindowsDateTimeServers(), timeoutType, cancelToken);
        }

        /// <summary>
        /// Sets the UTC modified date and time of the file at the filename to the indicated date
        /// </summary>
        /// <param name="filename">full path of the file</param>
        /// <param name="touchTime">the time to change the files utc last modified date</param>
        private static void TouchUtc(string filename, DateTime touchTime)
        {
            try
            {
                if (!File.Exists(filename))
                {
                    var s = File.Open(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                    s.Close();
                    s.Dispose();
                }

                // The unlock file's last-write time is the record of the last trusted date.
                // GetSubscriptionStatus reads it back: a stamp at or after the local clock gives
                // InvalidSystemClock, and the stamp's age decides how long offline use is allowed.
                File.SetLastWriteTimeUtc(filename, touchTime);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// returns the last modified UTC date and time of the file at the given path
        /// </summary>
        /// <param name="filename">full path of the file</param>
        private static DateTime GetLastTouchUtcTime(string filename)
        {
            return File.GetLastWriteTimeUtc(filename);
        }

        /// <summary>
        /// Tries to tell if this date is in local or UTC format and normalize it to UTC
        /// </summary>
        private static DateTime ConvertTimeToUtc(DateTime time)
        {
            // take the difference of both UTC time spans
            TimeSpan diffASystemUtc = time - DateTime.UtcNow;
            TimeSpan diffBSystemCurrent = time - DateTime.Now;

            // if the code treats it as system time and UTC time and one of the times are closer to the other than the other, that is the time type the system returned
            if (Math.Abs(diffASystemUtc.Ticks) < Math.Abs(diffBSystemCurrent.Ticks))
            {
                return time;
            }

            // otherwise treat the call as local time and make it UTC
            return time.ToUniversalTime();
        }

        /// <summary>
        /// Gets the system time to use based on the validation flags
        /// </summary>
        private static DateTime? GetSystemDateTime(byte validate, TimeoutType timeoutType, CancellationToken? cancelToken)
        {
            // First priority: Can we get the value from the domain (domain validation flag)
            if ((validate & 4) != 0)
            {
                // Domain time wins when both bits are set; the internet is asked only if the
                // domain is not DomainActive.
                var hasDomain = GetDomainDateTime(timeoutType, out var lDomainDateTime, cancelToken);
                if (hasDomain == DomainType.DomainActive)
                {
                    return lDomainDateTime;
                }

                // if we got canceled, don't do any additional steps
                if (cancelToken?.IsCancellationRequested == true) return null;
            }

            // Second Priority: can we get it from the internet (internet time validation flag)
            if ((validate & 8) != 0)
            {
                var lInternetTime = GetInternetDateTime(timeoutType, cancelToken);
                if (lInternetTime != null) return lInternetTime.Value;

                // if we got canceled, don't do any additional steps
                if (cancelToken?.IsCancellationRequested == true) return null;
            }

            // Can't get the date from anywhere
            return null;
        }

        /// <summary>
        /// Validates the date, returning the result in the unlockStatus parameter and the touch time in the DateTime? column
        /// </summary>
        private static bool ValidateDate(string unlockPath, Authorization authorization, TimeoutType validationTimeout, DateTime? systemDate, CancellationToken? cancelToken, out UnlockStatus newStatus)
        {
            // Any non-null date yields a status and true. False comes back only when no date was
            // obtained and no cancellation was requested, which tells the caller to try the next
            // time source.
            if (systemDate != null)
            {
                // Yes, we got the date from somewhere
                if (validationTimeout != TimeoutType.UseNoInternet && !string.IsNullOrEmpty(unlockPath))
                {
                    // unlockPath only gets passed in for regular validation, otherwise we can subvert the touch check
                    TouchUtc(unlockPath, systemDate.Value);
                }

                // The stored touch time is local even though systemDate is UTC.
                var unlockTouchTime = systemDate.Value.ToLocalTime();

                // Only application subscriptions expire here. Any other authorization is Unlocked
                // whatever the date.
                if (systemDate.Value >= authorization.UnlockEndDateWithGrace && authorization.IsApplicationSubscription)
                {
                    // we're past the expiration date   
                    newStatus = new UnlockStatus(PermissionStatus.AppSubscriptionExpired, authorization, unlockTouchTime);
                }
                else
                {
                    // Either we're still current, or this is not an Application Subscription
                    newStatus = new UnlockStatus(PermissionStatus.Unlocked, authorization, unlockTouchTime);
                }

                return true;
            }

            // no valid responses from domain or internet, if we got canceled, return a fail
            // Otherwise don't set a status, so we can try other types of Date/Time APIs
            if (cancelToken?.IsCancellationRequested == true)
            {
                newStatus = new UnlockStatus(PermissionStatus.UnableToLoad, authorization);
                return true;
            }

            // we're in an indeterminate state, try the next option.
            newStatus = null;
            return false;
        }

        /// <summary>
        /// Validates the date based on when the file was updated, creation time, or last access time
        /// </summary>
        private static UnlockStatus ValidateManualSubscription(string unlockPath, Authorization authorization, CancellationToken? cancelToken)
        {
            try
            {
                // if the modified time is in the future, somebody hacked the file date
                var unlockTouchTime = GetLastTouchUtcTime(unlockPath);
                var currentSystemTime = DateTime.UtcNow;

                // Neither the unlock file nor the program file may carry a time at or after the
                // local clock. A failed check, an exception or a false from ValidateDate all give
                // InvalidSystemClock.
                if (unlockTouchTime >= currentSystemTime)
                {
                    return new UnlockStatus(PermissionStatus.InvalidSystemClock, authorization);
                }

                // This is to keep them from downloading a quota license, or disabling the internet access
                // This wouldn't happen very often, so we don't have to get really fancy here
                // we can spend up to five extra days to convert
                var entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly == null)
                    return new UnlockStatus(PermissionStatus.UnableToLoad, authorization);

                var codeBase = new Uri(entryAssembly.CodeBase);

                var fileInfo = new FileInfo(codeBase.AbsolutePath);

                if (fileInfo.CreationTimeUtc >= currentSystemTime)
                {
                    // bad, this file was changed after it was created
                    return new UnlockStatus(PermissionStatus.InvalidSystemClock, authorization);
                }

                if (fileInfo.LastAccessTimeUtc >= currentSystemTime)
                {
                    // bad, this file was changed after it was created
                    return new UnlockStatus(PermissionStatus.InvalidSystemClock, authorization);
                }

                // UseNoInternet keeps ValidateDate from stamping the file with the local clock.
                if (ValidateDate(unlockPath, authorization, TimeoutType.UseNoInternet, currentSystemTime, cancelToken, out var newStatus))
                {
                    return newStatus;
                }
            }
            catch
            {
                // ignored
            }

            // failed to validate the subscription
            return new UnlockStatus(PermissionStatus.InvalidSystemClock, authorization);
        }

        /// <summary>
        /// Determines how long to allow for subscription management responses.
        /// </summary>
        /// <param name="timeoutType">The type of timeout to use</param>
        /// <returns></returns>
        public static int CalcValidateSubscriptionTimeoutMs(TimeoutType timeoutType = TimeoutType.RegularTimeout)
        {
            // We need to allow three things to happen here:
            //   Time for the DomainController to respond
            //   Time for DTS to respond
            //   An additional 500 milliseconds for packet to get through to the file system

            // Three things that we execute at the same time in different background or foreground processes, so
            // we don't need to add them all together, but to be safe, we'll allow time for all to get back
            var dtsTimeout = GetTimeout(timeoutType, VeryShortPingTimeoutMs, ShortPingTimeoutMs, RegularDomainTimeoutMs);
            var intTimeout = GetTimeout(timeoutType, ShortPingTimeoutMs, ConnectTimeoutMs, RegularInternetTimeoutMs);

            // Example totals: RegularTimeout 20000 + 60000 + 500 = 80500 ms. ShortTimeout 2000 +
            // 10000 + 500 = 12500 ms. VeryShortTimeout or UseNoInternet 1000 + 2000 + 500 = 3500
            // ms.
            return dtsTimeout + intTimeout + 500;
        }

        /// <summary>
        /// Gets the subscription status from the information in the subscription data file
        /// </summary>
        /// <param name="unlockPath">is the full path to the subscription license file, or null if validation should occur without checking the update</param>
        /// <param name="authorization">can't be null. The Unlock's authorization.</param>
        /// <param name="validationTimeout">whether or not to use the internet for validation.  Null is to restore from disk (used internally only) and not call internet for validation</param>
        /// <returns>the status of the unlock</returns>
        public static UnlockStatus GetSubscriptionStatus(string unlockPath, Authorization authorization, TimeoutType validationTimeout, CancellationToken? cancelToken = null)
        {
            try
            {
                // No subscription and no subscriptions require no checking
                if (authorization.HasEndDate == false)
                {
                    // Authorizations without an end date skip every clock check, including the
                    // future-stamp check.
                    return new UnlockStatus(PermissionStatus.Unlocked, authorization);
                }

                // quota unlock
                if (authorization.UnlockType == 5)
                {
                    return ValidateManualSubscription(unlockPath, authorization, cancelToken);
                }

                // Go through all versions of validation checks here

                // if the modified time is in the future, somebody hacked the file date
                var unlockTouchTime = GetLastTouchUtcTime(unlockPath);
                var currentSystemTime = DateTime.UtcNow;

                // After the trouble we went through to make sure that people don't set DateTime to the future
                // this is the first step for that
                if (unlockTouchTime >= currentSystemTime)
                {
                    return new UnlockStatus(PermissionStatus.InvalidSystemClock, authorization);
                }

                UnlockStatus localStatus;

                // Only check the domain or internet when internet validation is allowed and a network card is active
                if (validationTimeout != TimeoutType.UseNoInternet && SystemInfo.AnyNetworkInterfaceCardsActive())
                {
                    // if you're in the about-to-expire period and the dates are equal, ignore the internet check and only validate based on computer clock
                    if (currentSystemTime.ToLocalTime().Date == unlockTouchTime.ToLocalTime().Date &&
                        currentSystemTime < authorization.UnlockEndAboutToExpireDate)
                    {
                        // Skips the network when the file was already stamped today (by local
                        // date) and the end is not yet near. Validation then uses only the local
                        // clock and leaves the stamp as it is.
                        return ValidateManualSubscription(unlockPath, authorization, cancelToken);
                    }

                    // First priority: This is the guy we want to use, pull it from domain or internet
                    var systemValidation = authorization.GetPalmPrint().SystemValidation;
                    // Bit 4 asks for domain time and bit 8 for internet time; GetSystemDateTime
                    // tries them in that order.
                    var refDt = GetSystemDateTime(systemValidation, validationTimeout, cancelToken);
                    if(ValidateDate(unlockPath, authorization, validationTimeout, refDt, cancelToken, out localStatus))
                    {
                        return localStatus;
                    }

                    // Second Priority: In case the system validation wasn't emplaced (domain and internet time flags)
                    var otherValidation = (byte)(~systemValidation & 12);
                    // otherValidation holds whichever of bits 4 and 8 the palm print did not set.
                    // For example, systemValidation 0x05 gives ~0x05 & 12 = 8, so only internet
                    // time is tried. With both bits set it is 0, so this call finds no date and
                    // ValidateDate returns false unless cancelled.
                    refDt = GetSystemDateTime(otherValidation, validationTimeout, cancelToken);
                    if(ValidateDate(unlockPath, authorization, validationTimeout, refDt, cancelToken, out localStatus))
                    {
                        return localStatus;
                    }
                }

                // if we are more than MaxInternetDownDays out from the modification date, then return a UnableToConnectToInternet error code
                var timeSinceLastValidation = currentSystemTime - unlockTouchTime;
                // Offline use is counted from the last stamp. For example, a stamp 4.5 days old
                // exceeds MaxInternetDownDays (4) and gives UnableToConnectToInternet. A stamp 2.2
                // days old rounds up to 3 and leaves a warning of Math.Max(1, 4 - 3) = 1 day.
                var daysSinceLastValidation = timeSinceLastValidation.TotalDays;

                if (daysSinceLastValidation > MaxInternetDownDays)
                {
                    return new UnlockStatus(PermissionStatus.UnableToConnectToInternet, authorization);
                }

                // check that the current time is NOT less than the time that the file was modified
                // if everything passes validate it against the computer clock
                if (ValidateDate(string.Empty, authorization, validationTimeout, currentSystemTime, null, out localStatus))
                {
                    // The local-clock check above passes an empty path, so the local clock never
                    // moves the stamp. It also passes no token, so it cannot turn into
                    // UnableToLoad.
                    var totalDays = (int)Math.Ceiling(daysSinceLastValidation);
                    // While online validation is allowed, no warning is set within the first day.
                    // With UseNoInternet the warning is always set; for example, 0.3 days gives
                    // Math.Max(1, 4 - 1) = 3 days.
                    if ((totalDays > 1 || validationTimeout == TimeoutType.UseNoInternet))
                    {
                        // internet connections not active, warn the user how many days are left
                        localStatus.SetInternetConnectionWarningDays(Math.Max(GraceInternetDownDays, (MaxInternetDownDays - totalDays)));
                    }

                    return localStatus;
                }

                return new UnlockStatus(PermissionStatus.UnableToConnectToInternet, authorization);
            }
            catch
            {
                // something has gone very very bad
                return new UnlockStatus(PermissionStatus.InvalidSystemClock, authorization);
            }
        }

        /// <summary>
        /// Determines how long to allow for computer validation responses.
        /// </summary>
        /// <param name="timeoutType">The type of timeout to use</param>
        /// <returns></returns>
        public static int CalcValidateComputerTimeoutMs(TimeoutType timeoutType)
        {
            // We need to allow three things to happen here:
            //   Time for the DomainController to respond
            //   Time for only the internet connections to open (between 2 and 10 seconds, choose 10 since it doesn't have a dependency on failing first)
            //   Time for DTS to comeback with the time
            //   An additional 500 milliseconds for packet to get through to the file system

            // Three things that we execute at the same time in different background or foreground processes, so
            // we don't need to add them all together, but to be safe, we'll allow time for all to get back
            var dtsTimeout = GetTimeout(timeoutType, VeryShortPingTimeoutMs, ShortPingTimeoutMs, RegularDomainTimeoutMs);
            var ntpTimeout = GetTimeout(timeoutType, VeryShortPingTimeoutMs, ShortPingTimeoutMs, RegularInternetTimeoutMs);
            var udpTimeout = GetTimeout(timeoutType, VeryShortPingTimeoutMs, ConnectTimeoutMs, RegularInternetTimeoutMs);

            // Example totals: RegularTimeout 20000 + 60000 + 60000 + 500 = 140500 ms. ShortTimeout
            // 2000 + 2000 + 10000 + 500 = 14500 ms. VeryShortTimeout 1000 * 3 + 500 = 3500 ms.
            return dtsTimeout + ntpTimeout + udpTimeout + 500;
        }

        /// <summary>
        /// Test the saved validation file for the system validation value.
        /// </summary>
        /// <param name="timeoutType">timeout type to use for validation</param>
        /// <param name="unlockHost">The host to which to make requests</param>
        /// <param name="domainActive">The status of the attached domain when this task ran</param>
        /// <param name="dtsResponse">The status of the DTS Responses when this task ran</param>
        /// <param name="unlockSiteReachable">The status of the unlock site when this task ran</param>
        /// <returns>true indicates at least one of the validation calls was successful</returns>
        public static bool ValidateComputerConnection(TimeoutType timeoutType, UnlockHost unlockHost, out DomainType domainActive, out InternetType dtsResponse, out bool unlockSiteReachable, CancellationToken? cancelToken = null)
        {
            // The out values start at the nothing-found state and stay there when cancellation
            // makes this return false.
            domainActive = DomainType.NoDomain;
            dtsResponse = InternetType.NoDtsResponses;
            unlockSiteReachable = false;

            // start up the domain quickly, with the internet getting the next chance
            var dtDomainTask = Task.Factory.StartNew(()=> GetDomainDateTime(timeoutType, out var lDomainDateTime, cancelToken));

            // check if we have any DTS servers
            var gIntlDateTimes = GetWindowsDateTimeServers();
            // The domain query runs on its own task while the time servers and the site are tried
            // here.
            if (gIntlDateTimes == null || gIntlDateTimes.Length == 0)
            {
                dtsResponse = InternetType.NoDtServers;
            }
            else if (SystemInfo.AnyNetworkInterfaceCardsActive())
            {
                if (cancelToken == null || cancelToken.Value.IsCancellationRequested == false)
                {
                    var intlDateTime = GetInternetDateTime(gIntlDateTimes, timeoutType, cancelToken);
                    dtsResponse = intlDateTime == null ? InternetType.NoDtsResponses : InternetType.DtsValid;
                }

                // Try to reach the Unlock Provider url
                {
                    if (cancelToken == null || cancelToken.Value.IsCancellationRequested == false)
                    {
                        // The unlock site is probed only when a time server answered. With no
                        // servers, no answer or an early cancel, unlockSiteReachable stays false.
                        if (dtsResponse != InternetType.NoDtsResponses)
                        {
                            var path = BuildRootPath(unlockHost);
                            var timeout = GetTimeout(timeoutType, ShortConnectTimeoutMs, ConnectTimeoutMs, RegularInternetTimeoutMs);
                            unlockSiteReachable = IsDomainAlive(path, timeout, cancelToken);
                        }
                    }
                }
            }

            if (!dtDomainTask.IsCompleted)
            {
                if (cancelToken == null)
                    dtDomainTask.Wait();
                else
                {
                    if(cancelToken.Value.IsCancellationRequested) return false;

                    dtDomainTask.Wait(cancelToken.Value);
                }
            }

            if (dtDomainTask.IsCanceled)
            {
                return false;
            }

            if (cancelToken != null && cancelToken.Value.IsCancellationRequested)
            {
                // we don't need to be returning partial results for this yet
                return false;
            }

            // Read only after the task has finished, so it does not block.
            domainActive = dtDomainTask.Result;

            return true;
        }

        #endregion

        #region Url Routines

        /// <summary>
        /// Build the root site URL
        /// </summary>
        private static Uri BuildRootPath(UnlockHost unlockHost)
        {
            // The appSettings value UnlockServerSetting, when given, is the root of the unlock server to use instead
            var unlockServer = System.Configuration.ConfigurationManager.AppSettings[UnlockServerSetting];
            if (!string.IsNullOrEmpty(unlockServer))
            {
                // The configured root replaces the host choice entirely, staging included.
                return new Uri(unlockServer);
            }

            return new Uri(Uri.UriSchemeHttps + Uri.SchemeDelimiter + (unlockHost == UnlockHost.UseStagingHost ? StagingHost : LiveHost) + SeverHost);
        }

        /// <summary>
        /// Build a Uri object to send the http request to
        /// </summary>
        /// <returns></returns>
        public static Uri BuildServerPath(string apiCommand, UnlockHost unlockHost)
        {
            var rootSite = BuildRootPath(unlockHost);
            return new Uri(rootSite, ApiPath + apiCommand);
        }

        /// <summary>
        /// Creates a new webRequest object using the parameters in the background object and targeting api endpoint 
        /// </summary>
        /// <param name="bt">BackgroundUnlockerData representing the current request</param>
        /// <param name="apiCommand">the api command to send the web request to</param>
        /// <param name="unlockFilePath">the path of the unlock file to send</param>
        /// <returns>a web object that you can query</returns>
        private static HttpWebRequest CreateWebRequest(BackgroundUnlockerData bt, string apiCommand, string unlockFilePath)
        {
            var postTarget = BuildServerPath(apiCommand, bt.Rights.UnlockHost);
            bt.Logger?.LogEvent("POSTing Message To: {0}", postTarget.ToString());

            // Make sure the destination is still alive (this should only be the case if the site went down in the last few seconds)
            var timeout = GetTimeout(bt.TimeoutType, VeryShortPingTimeoutMs, ConnectTimeoutMs, RegularInternetTimeoutMs);
            // A null return means the host did not accept a TCP connection in time or shutdown was
            // requested. Every caller maps it to ServiceUnavailable.
            if (!IsDomainAlive(postTarget, timeout, bt.ShutdownToken.Token))
            {
                return null;
            }

            // The file is read before the request is sent, so callers may delete a temporary
            // request file as soon as this returns.
            var unlockData = File.ReadAllText(unlockFilePath);
            var webRequest = (HttpWebRequest)WebRequest.Create(postTarget);

            // RegularTimeout keeps the HttpWebRequest defaults. The other types get 130000 ms
            // overall and 120000 ms per read or write.
            if (bt.TimeoutType != TimeoutType.RegularTimeout)
            {
                webRequest.Timeout = ReadWriteTimeoutMs + ConnectTimeoutMs;
                webRequest.ReadWriteTimeout = ReadWriteTimeoutMs;
            }

            if (bt.Rights.UseStagingHost)
            {
                // Create an anonymous method for callback
                RemoteCertificateValidationCallback callback = delegate { return true; };

                // Attach to event
                webRequest.ServerCertificateValidationCallback += callback;
            }

            webRequest.Method = "POST";
            webRequest.ContentType = "application/xml;charset=utf-8";

            // set the appropriate header based on the request command
            switch (bt.Command)
            {
                // Activation sends the key and upgrade sends the existing unlock id; renewal and
                // deactivation send only the body.
                case BackgroundCommand.ActivateUnlockWithKey:
                    webRequest.Headers[ActivationKeyHeader] = bt.ActivationKey;
                    break;
                case BackgroundCommand.UpgradeUnlock:
                    webRequest.Headers[UnlockIdHeader] = bt.Rights.GetUnlock().UnlockId.ToString();
                    break;
            }

            webRequest.ContentLength = unlockData.Length;
            // Writing the body opens the connection here; the response is fetched later by
            // WaitForWebResponse.
            var dataStream = new StreamWriter(webRequest.GetRequestStream());
            dataStream.Write(unlockData);
            dataStream.Close();

            return webRequest;
        }

        /// <summary>
        /// Extracts an HTTP status code from an exception
        /// </summary>
        /// <returns>The HTTP status code represented in the exception, if available; otherwise, HttpStatusCode.BadRequest</returns>
        private static (HttpStatusCode code, string errorCode) GetStatusCodeFromException(Exception ex)
        {
            // Order of precedence: a timeout gives RequestTimeout. An HTTP response carrying the
            // Error-Code header gives its own status and the header value. A cancellation gives
            // ExpectationFailed. Otherwise the inner exception is tried, ending in BadRequest.
            HttpWebResponse response = null;

            switch (ex)
            {
                case WebException we:
                    if (we.Status == WebExceptionStatus.Timeout)
                    {
                        return (HttpStatusCode.RequestTimeout, null);
                    }
                    if (we.Response is HttpWebResponse webResponse)
                    {
                        response = webResponse;
                    }
                    break;
                default:
                    if (ex.InnerException is WebException innerException)
                    {
                        if (innerException.Response is HttpWebResponse innerResponse)
                        {
                            response = innerResponse;
                        }
                    }
                    break;
            }

            // An HTTP response without the Error-Code header does not keep its status code here.
            // For example, a 404 with no header and no inner exception ends as BadRequest.
            if (response != null)
            {
                HttpStatusCode code = response.StatusCode;

                if (response.Headers.AllKeys.Contains(ErrorCodesHeader))
                {
                    var errorCode = response.Headers[ErrorCodesHeader];

                    ApplicationLogger.LogNonVolatileErrors(new string[] { $"Unlock request {response.ResponseUri.LocalPath} returned code: {errorCode}" });

                    return (code, errorCode);
                }

            }

            if (ex is OperationCanceledException)
            {
                return (HttpStatusCode.ExpectationFailed, null);
            }

            // The recursion unwraps the AggregateException that Task.Result throws in
            // WaitForWebResponse, and the OperationCanceledException built by GetResponseAsync.
            return ex.InnerException != null ? GetStatusCodeFromException(ex.InnerException) : (HttpStatusCode.BadRequest, null);
        }

        /// <summary>
        /// Saves the response unlock file to disk
        /// </summary>
        private static void SaveUnlockFile(string unlockText, BackgroundUnlockerData bt)
        {
            // Validation runs before the write, so an unlock for another product throws and the
            // existing file is left as it was.
            ValidateUnlockText(unlockText, bt);

            File.WriteAllText(bt.Rights.UnlockFilePath, unlockText);

            // We just got a new unlock, reset the auto update attempt count
            ClearAutoUnlockUpdatesAttemptedCountFromDisk(bt.Rights);
        }

        /// <summary>
        /// Decrypts just enough of the unlock to validate it
        /// </summary>
        private static void ValidateUnlockText(string unlockText, BackgroundUnlockerData bt)
        {
            try
            {
                // ASCII encoding replaces any non-ASCII character with '?' before deserializing.
                using (MemoryStream stream = new MemoryStream(Encoding.ASCII.GetBytes(unlockText)))
                {
                    string productId = Serialization.Read<Unlock>(stream).DecryptAuthorization(bt.Rights).GetPalmPrint().ProductId;

                    if (productId != bt.Rights.UnlockProductId)
                    {
                        throw new Exception("Incoming unlock has invalid product ID: '" + productId + "'");
                    }
                }
            }
            catch (Exception ex)
            {
                bt.Logger.LogException(ex, true);
                // Rethrown so the request method's catch turns it into a status code.
                throw;
            }
        }

        #endregion

        #region .Net Http Task Extensions

        // ReSharper disable once InconsistentNaming
        /// <summary>
        /// Wrapper that allows us to cancel HTTPWebRequests
        /// </summary>
        /// <param name="request">The request we are cancelling</param>
        /// <param name="ct">The callers cancellation token</param>
        /// <returns>Task<HttpWebResponse</returns>
        public static async Task<HttpWebResponse> GetResponseAsync(this HttpWebRequest request, CancellationToken ct)
        {
            // Cancelling the token aborts the request. The registration is disposed when the call
            // ends, so a later cancel does not touch a finished request.
            using (ct.Register(request.Abort, useSynchronizationContext: false))
            {
                try
                {
                    return (HttpWebResponse)await request.GetResponseAsync();
                }
                catch (Exception ex)
                {
                    // The check is on the token, not the exception type, because an aborted
                    // request fails with a WebException.
                    if (ct.IsCancellationRequested)
                    {
                        // the WebException will be available as Exception.InnerException
                        throw new OperationCanceledException(ex.Message, ex, ct);
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Wrapper that allows us to cancel HTTPWebRequests
        /// </summary>
        /// <param name="httpReq">The request we are cancelling</param>
        /// <param name="cancelToken">The callers cancellation token source</param>
        /// <returns>HttpWebResponse</returns>
        public static HttpWebResponse WaitForWebResponse(this HttpWebRequest httpReq, CancellationTokenSource cancelToken)
        {
            if (cancelToken == null)
            {
                // Without a source the synchronous call is used and cannot be cancelled.
                return (HttpWebResponse) httpReq.GetResponse();
            }

            // Blocks on Result, so failures arrive wrapped in an AggregateException.
            var res = httpReq.GetResponseAsync(cancelToken.Token).Result;
            return res;
        }

        #endregion

        #region Web API Interface

        public static (HttpStatusCode code, string errorCode) RequestUnlockActivation(BackgroundUnlockerData bt, IPalmPrint previousPalmPrint, SystemInfo sysInfo)
        {
            HttpStatusCode responseStatusCode;

            try
            {
                string unlockTmpPath = bt.Rights.UnlockRequestFilePath;
                UnlockRequest.Create(unlockTmpPath, previousPalmPrint, bt.Rights, sysInfo);

                var webRequest = CreateWebRequest(bt, ActivateCmd, unlockTmpPath);

                // Deleted right after CreateWebRequest has read it; when the request is null the
                // file is already gone.
                DeleteFile(unlockTmpPath);

                if (webRequest == null)
                {
                    return (HttpStatusCode.ServiceUnavailable, null);
                }

                var httpResponse = webRequest.WaitForWebResponse(bt.ShutdownToken);

                responseStatusCode = httpResponse.StatusCode;
                if (responseStatusCode == HttpStatusCode.OK)
                {
                    var unlockStream = httpResponse.GetResponseStream();
                    if (unlockStream == null)
                    {
                        responseStatusCode = HttpStatusCode.InternalServerError;
                    }
                    else
                    {
                        // The unlock is saved and then reloaded from disk, so the in-memory unlock
                        // reflects what was written.
                        using (var streamReader = new StreamReader(unlockStream))
                        {
                            SaveUnlockFile(streamReader.ReadToEnd(), bt);
                        }

                        // reload the unlock file
                        bt.Rights.SetUnlock(bt.Rights.LoadUnlock(TimeoutType.RegularTimeout, bt.ShutdownToken?.Token));
                    }
                }
            }
            catch (Exception ex)
            {
                return GetStatusCodeFromException(ex);
            }

            return (responseStatusCode, null);
        }

        public static (HttpStatusCode code, string errorCode) RequestUnlockRenewal(BackgroundUnlockerData bt)
        {
            HttpStatusCode responseStatusCode;
            string errorCode = null;
            var unlockPath = bt.Rights.UnlockFilePath;

            try
            {
                var webRequest = CreateWebRequest(bt, RenewCmd, unlockPath);
                if (webRequest == null)
                {
                    return (HttpStatusCode.ServiceUnavailable, null);
                }

                var httpResponse = webRequest.WaitForWebResponse(bt.ShutdownToken);

                responseStatusCode = httpResponse.StatusCode;
                if (responseStatusCode == HttpStatusCode.OK)
                {
                    var unlockStream = httpResponse.GetResponseStream();
                    if (unlockStream == null)
                    {
                        responseStatusCode = HttpStatusCode.InternalServerError;
                    }
                    else
                    {
                        using (var streamReader = new StreamReader(unlockStream))
                        {
                            SaveUnlockFile(streamReader.ReadToEnd(), bt);
                        }

                        // The error code header is also read from a successful response, after the
                        // new unlock is saved.
                        if (httpResponse.Headers.AllKeys.Contains(ErrorCodesHeader))
                        {
                            errorCode = httpResponse.Headers[ErrorCodesHeader];

                            ApplicationLogger.LogNonVolatileErrors(new string[] {$"Unlock request {httpResponse.ResponseUri.LocalPath} returned code: {errorCode}"});
                        }

                        // reload the unlock file
                        bt.Rights.SetUnlock(bt.Rights.LoadUnlock(TimeoutType.RegularTimeout, bt.ShutdownToken?.Token));
                    }
                }
            }
            catch (Exception ex)
            {
                (responseStatusCode, errorCode) = GetStatusCodeFromException(ex);
            }

            // The service no longer has this unlock, remove it and reload
            if (responseStatusCode == HttpStatusCode.Gone)
            {
                // HttpWebRequest reports a 410 as a WebException. Gone therefore reaches here only
                // through GetStatusCodeFromException, which keeps the code only when the
                // Error-Code header is present.
                DeleteFileAndWait(unlockPath);
                bt.Rights.ReloadUnlock();
            }

            return (responseStatusCode, errorCode);
        }

        public static (HttpStatusCode code, string errorCode) RequestUnlockUpgrade(BackgroundUnlockerData bt, IPalmPrint previousPalmPrint, SystemInfo sysInfo)
        {
            try
            {
                // offline unlocks can't be upgraded through the service
                if (bt.Rights.GetUnlock().IsOfflineUnlock())
                {
                    // Checked before any request file is written.
                    return (HttpStatusCode.Unauthorized, null);
                }

                HttpStatusCode responseStatusCode;

                string unlockTmpPath = bt.Rights.UnlockRequestFilePath;
                UnlockRequest.Create(unlockTmpPath, previousPalmPrint, bt.Rights, sysInfo);

                var webRequest = CreateWebRequest(bt, UpgradeCmd, unlockTmpPath);

                DeleteFile(unlockTmpPath);

                if (webRequest == null)
                {
                    return (HttpStatusCode.ServiceUnavailable, null);
                }

                var httpResponse = webRequest.WaitForWebResponse(bt.ShutdownToken);

                responseStatusCode = httpResponse.StatusCode;
                if (responseStatusCode == HttpStatusCode.OK)
                {
                    var unlockStream = httpResponse.GetResponseStream();
                    if (unlockStream == null)
                    {
                        responseStatusCode = HttpStatusCode.InternalServerError;
                    }
                    else
                    {
                        // Once the new unlock loads as Unlocked, the .info file and the previous
                        // unlock file are deleted. This also drops the auto-upgrade flag, the
                        // attempt count and the saved system validation.
                        using (var streamReader = new StreamReader(unlockStream))
                        {
                            SaveUnlockFile(streamReader.ReadToEnd(), bt);
                        }

                        // reload the unlock file
                        bt.Rights.SetUnlock(bt.Rights.LoadUnlock(TimeoutType.RegularTimeout, bt.ShutdownToken?.Token));

                        // if successfully converted remove the info file since unlock file is different
                        if (bt.Rights.GetUnlockStatus() == PermissionStatus.Unlocked)
                        {
                            // remove the subscription info file
                            DeleteSubscriptionInfo(bt.Rights);

                            // Remove the previous Unlock file if any exist
                            DeleteFile(bt.Rights.PrevUnlockFilePath);
                        }
                    }
                }

                return (responseStatusCode, null);
            }
            catch (Exception ex)
            {
                return GetStatusCodeFromException(ex);
            }
        }

        public static (HttpStatusCode code, string errorCode) RequestUnlockDeactivate(BackgroundUnlockerData bt)
        {
            if (bt.Rights.GetUnlock().IsOfflineUnlock())
            {
                return (HttpStatusCode.Unauthorized, null);
            }

            var unlockPath = bt.Rights.UnlockFilePath;

            // CreateWebRequest runs outside the try, so its exceptions reach the caller instead of
            // becoming a status code.
            var webRequest = CreateWebRequest(bt, DeactivateCmd, unlockPath);
            if (webRequest == null)
            {
                return (HttpStatusCode.ServiceUnavailable, null);
            }

            try
            {
                var httpResponse = webRequest.WaitForWebResponse(bt.ShutdownToken);

                var responseStatusCode = httpResponse.StatusCode;
                if (responseStatusCode == HttpStatusCode.OK)
                {
                    // Only a 200 removes the unlock. The attempt count is then cleared and the
                    // unlock reloaded without the file.
                    DeleteFileAndWait(unlockPath);

                    ClearAutoUnlockUpdatesAttemptedCountFromDisk(bt.Rights);

                    bt.Rights.ReloadUnlock();
                }

                return (responseStatusCode, null);
            }
            catch (Exception ex)
            {
                return GetStatusCodeFromException(ex);
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Looks at the registry to find the URL for time servers on the current computer
        /// </summary>
        internal static string[] GetWindowsDateTimeServers()
        {
            var dtsRoot = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(WindowsDateTimeServersKey, false);

            if (dtsRoot == null)
            {
                // A missing key gives null, which GetInternetDateTime treats as no servers.
                return null;
            }

            var primaryUrl = "";
            var allUrlList = new List<string>();

            // The unnamed default value holds the name of the preferred entry, and that entry's
            // server goes first in the list.
            var defaultServerKey = dtsRoot.GetValue(null);
            if (defaultServerKey != null && !String.IsNullOrEmpty(defaultServerKey.ToString()))
            {
                var defaultServer = dtsRoot.GetValue(defaultServerKey.ToString());

                if (defaultServer != null && !String.IsNullOrEmpty(defaultServer.ToString()))
                {
                    primaryUrl = defaultServer.ToString();
                    allUrlList.Add(primaryUrl);
                }
            }

            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var itmKey in dtsRoot.GetValueNames())
            {
                // The unnamed default value has an empty name and is skipped here. Entries equal
                // to the primary are not added twice; other duplicates are kept.
                if (!string.IsNullOrEmpty(itmKey))
                {
                    var regItmVal = dtsRoot.GetValue(itmKey);
                    if (regItmVal != null)
                    {
                        var strTemp = regItmVal.ToString();
                        if (!string.IsNullOrEmpty(strTemp) && !strTemp.Equals(primaryUrl, StringComparison.Ordinal))
                            allUrlList.Add(strTemp);
                    }
                }
            }

            dtsRoot.Close();

            // pool.ntp.org is always in the list, placed last unless the registry already lists
            // it.
            if (!allUrlList.Contains("pool.ntp.org"))
            {
                allUrlList.Add("pool.ntp.org");
            }

            return allUrlList.ToArray();
        }

        #endregion

        #region BackgroundTask Methods

        // Event that anyone who subscribes to the background task can listen for, fires when the task completes
        public static event EventHandler BackgroundTaskCompleted;
        public delegate void ApplyBackgroundData(BackgroundUnlockerData bt);

        public static Window BackgroundTaskOwner;
        // ReSharper disable once InconsistentNaming

        /// <summary>
        /// Holds all the information needed by the background unlock task
        /// </summary>
        private static BackgroundUnlockerData _backgroundTask;

        /// <summary>
        /// Raised with the task as sender whether it completed, faulted or was cancelled;
        /// BackgroundTaskOwner is then cleared.
        /// </summary>
        private static void InvokeTaskCompleted(Task<(HttpStatusCode code, string errorCode)> backgroundTask)
        {
            BackgroundTaskCompleted?.Invoke(backgroundTask, EventArgs.Empty);

            BackgroundTaskOwner = null;
        }

        public static bool ApplyBackgroundTask(ApplyBackgroundData applyBackgroundData)
        {
            // Null when no background task was started, or after ShutdownBackgroundTask.
            if (_backgroundTask is null) return false;

            applyBackgroundData(_backgroundTask);

            return true;
        }

        /// <summary>
        /// Invokes the given method on a background task
        /// </summary>
        /// <param name="bt">A data structure representing the background task</param>
        /// <param name="function">the function to execute</param>
        /// <param name="isLongRunning">whether or not to treat this task as a long-running task (has different thread scheduling) (See https://msdn.microsoft.com/en-us/library/system.threading.tasks.taskcreationoptions(v=vs.110).aspx)</param>
        public static void StartBackgroundTask(BackgroundUnlockerData bt, Func<object, (HttpStatusCode code, string errorCode)> function, bool isLongRunning = false)
        {
            if (isLongRunning)
            {
                bt.BackgroundTask = Task.Factory.StartNew(function,
                                                          bt,
                                                          bt.ShutdownToken.Token,
                                                          TaskCreationOptions.LongRunning,
                                                          TaskScheduler.Current);
            }
            else
            {
                bt.BackgroundTask = Task.Factory.StartNew(function,
                                                          bt,
                                                          bt.ShutdownToken.Token);
            }

            // The continuation has no filter, so completion handlers also run for faulted and
            // cancelled tasks, including one cancelled before it started.
            bt.BackgroundTask.ContinueWith(InvokeTaskCompleted);
        }

        /// <summary>
        /// Method used to spin up a background task to check on the subscription (called from StartBackgroundTask)
        /// </summary>
        /// <param name="d">A data structure representing the background task</param>
        /// <returns></returns>
        private static (HttpStatusCode code, string errorCode) SubscriptionTask(object d)
        {
            var bt = (BackgroundUnlockerData)d;
            var cancelToken = bt.ShutdownToken.Token;

            bt.Logger ??= new SecurityLogger(LogTag, bt.Rights.UnlockLogFilePath);

            bt.Logger.LogStartOfEvent();
            bt.Logger.LogEvent("Starting Subscription Background Task");

            if (cancelToken.IsCancellationRequested)
            {
                bt.Logger.LogEndOfEvent("Subscription Background Task Canceled");
                return (HttpStatusCode.NotAcceptable, null);
            }

            // if none of the network interfaces are active, don't even execute this task
            if (!SystemInfo.AnyNetworkInterfaceCardsActive())
            {
                bt.Logger.LogEndOfEvent("No NICs are active");
                return (HttpStatusCode.ServiceUnavailable, null);
            }

            if (!bt.StartTaskImmediately)
            {
                // Wait four minutes for the system to display and not be busy, don't need to rush into socket connections
                bt.Logger.LogEvent("Waiting for Preprocessing Wait time ({0})", WaitTimeoutStr);
                // Waits WaitTimeout (240000 ms, four minutes) unless shutdown is requested first.
                // The result is ignored because cancellation is checked next.
                WaitHandle.WaitAny(new[] { cancelToken.WaitHandle }, WaitTimeout);
                bt.Logger.LogEvent("Preprocessing Wait time Complete");

                // if the ShutdownToken is cancelled, get out of here before multi responses are returned
                if (cancelToken.IsCancellationRequested)
                {
                    bt.Logger.LogEndOfEvent("Subscription Background Task Canceled");
                    return (HttpStatusCode.NotAcceptable, null);
                }

                // if none of the network interfaces are active, don't even execute this task
                if (!SystemInfo.AnyNetworkInterfaceCardsActive())
                {
                    bt.Logger.LogEndOfEvent("No NICs are active");
                    return (HttpStatusCode.ServiceUnavailable, null);
                }
            }
            // check to see if the subscription needs renewal, and if it needs renewal, is the site even up

            var unlockStatus = bt.Rights.GetUnlock();
            if (unlockStatus.DoesSubscriptionNeedRenewal
                || unlockStatus.LoadStatus == PermissionStatus.AppSubscriptionExpired
                || unlockStatus.LoadStatus == PermissionStatus.WrongProductVersion
                || UnlockNeedsAutoUpdateCheck(bt.Rights))
            {
                HttpStatusCode code = HttpStatusCode.ServiceUnavailable;
                string errorCode = null;

                // ValidateDate is the no-request default: no site call is made unless a branch
                // below picks another command.
                bt.Command = BackgroundCommand.ValidateDate;

                // subscription needs renewal, is the site up?
                static bool preferUpgradeOverUpdate(UnlockStatus unlock) => unlock.IsUnlockSiteReachable || !unlock.HasSystemBeenValidatedForSubscriptions;

                // A wrong version is upgraded only once per .info file. The tried flag is saved
                // before the request, so a failed upgrade is not retried on the next start.
                if (unlockStatus.LoadStatus == PermissionStatus.WrongProductVersion)
                {
                    if (!unlockStatus.IsOfflineUnlock() && preferUpgradeOverUpdate(unlockStatus) && !LoadAutoUpgradeTriedFromDisk(bt.Rights))
                    {
                        // user has an upgradable Unlock, try to upgrade it
                        bt.Command = BackgroundCommand.UpgradeUnlock;
                    }
                }
                else if (unlockStatus.IsUnlockSiteReachable || UnlockNeedsAutoUpdateCheck(bt.Rights))
                {
                    // subscription needs updating
                    bt.Command = BackgroundCommand.RenewUnlock;
                }

                if (bt.Command != BackgroundCommand.ValidateDate)
                {
                    // We are trying to perform a task against the site
                    var res = UnlockUpdateTaskNoWait(bt);
                    code = res.code;
                    errorCode = res.errorCode;

                    // Re-read because the request may have replaced and reloaded the unlock.
                    unlockStatus = bt.Rights.GetUnlock();
                }

                // if the subscription didn't expire or kill our system, we may still need to check the system validation after we are outside of our renewal/upgrade zone
                // otherwise we don't execute any more network tasks in this subscription method.
                if (!unlockStatus.InternetConnectionWarning
                    && unlockStatus.LoadStatus != PermissionStatus.InvalidSystemClock
                    && unlockStatus.LoadStatus != PermissionStatus.UnableToConnectToInternet)
                {
                    // Reached when no warning and no clock or connection failure remains. The time
                    // check below runs only for those states.
                    bt.Logger.LogEndOfEvent();
                    return (code, errorCode);
                }
            }

            // check to see date, were cancelled, done
            if (cancelToken.IsCancellationRequested)
            {
                bt.Logger.LogEndOfEvent("Subscription Background Task Canceled");
                return (HttpStatusCode.NotAcceptable, null);
            }

            // check to see if we should update the status based on the clock or the internet
            if (unlockStatus.InternetConnectionWarning
                || unlockStatus.LoadStatus == PermissionStatus.InvalidSystemClock
                || unlockStatus.LoadStatus == PermissionStatus.UnableToConnectToInternet)
            {
                bt.Logger.LogEvent("Retrieving System Date from Network or Internet");
                // Uses the unlock's own validation bits, so the domain is asked before the
                // internet when both are set.
                var newSysTime = GetSystemDateTime(unlockStatus.SystemValidation, bt.TimeoutType, cancelToken);

                if (newSysTime != null && !cancelToken.IsCancellationRequested)
                {
                    bt.Logger.LogEvent("Was able to retrieve System Date: " + DateTimeUtils.LocalDateString(newSysTime.Value));

                    // The authorization is loaded fresh from disk for ValidateDate; the current
                    // status object is kept for comparison.
                    var auth = Unlock.LoadUnlock(bt.Rights.UnlockPath, bt.Rights, out var loadStatus);
                    if (auth != null && !cancelToken.IsCancellationRequested)
                    {
                        // if the system date and status has changed, report back to outside world
                        bt.Logger.LogEvent("Validating new System Date");

                        // UseNoInternet is swapped for ShortTimeout so that ValidateDate stamps
                        // the file with the retrieved date.
                        var timeoutType = bt.TimeoutType == TimeoutType.UseNoInternet
                                              ? TimeoutType.ShortTimeout
                                              : bt.TimeoutType;

                        if (ValidateDate(bt.Rights.UnlockPath, auth, timeoutType, newSysTime, cancelToken, out var newStatus))
                        {
                            // The unlock is replaced only when the status or the warning flag
                            // changed.
                            if (unlockStatus.LoadStatus != newStatus.LoadStatus || unlockStatus.InternetConnectionWarning != newStatus.InternetConnectionWarning)
                            {
                                bt.Logger.LogEvent("Setting new unlock status: " + newStatus.LoadStatus);

                                bt.Rights.SetUnlock(newStatus);
                            }
                        }
                    }
                }
            }

            bt.Logger.LogEndOfEvent();
            // Returns OK even when no time could be retrieved.
            return (HttpStatusCode.OK, null);
        }

        /// <summary>
        /// Initiates a background task to check on the subscription
        /// </summary>
        public static void StartBackgroundTask(RightsManagementBase rights, bool startTaskImmediately = false)
        {
            // if we already have one task, we can't start another one until the first is completed
            if (_backgroundTask != null && !_backgroundTask.BackgroundTask.IsCompleted)
            {
                return;
            }

            // start a background unlock task if we have subscription data
            var unlockStatus = rights.GetUnlock();

            // Don't even start the background task if that which might be completed by it, isn't expired.
            if (unlockStatus.DoesSubscriptionNeedRenewal || unlockStatus.LoadStatus == PermissionStatus.AppSubscriptionExpired)
            {
                // if we have an unlock quota session, don't need to do any additional checks
                if (unlockStatus.UnlockType == 5)
                {
                    return;
                }

                // if the internet is down, and the system validation is only valid for online validation, and it hasn't been long enough, don't do an internet check
                if (!unlockStatus.InternetConnectionWarning && (!PalmPrintTypes.IsUnlockSiteReachable(unlockStatus.SystemValidation) || unlockStatus.IsOfflineUnlock()))
                {
                    return;
                }
            }
            else if (!unlockStatus.InternetConnectionWarning
                  && unlockStatus.LoadStatus != PermissionStatus.InvalidSystemClock
                  && unlockStatus.LoadStatus != PermissionStatus.UnableToConnectToInternet
                  && unlockStatus.LoadStatus != PermissionStatus.WrongProductVersion
                  && !UnlockNeedsAutoUpdateCheck(rights))
            {
                // Reached when nothing is expired, no warning or clock problem is pending, the
                // version matches and no update check is due.
                return;
            }

            // Only one background task exists at a time. _backgroundTask is replaced here and
            // cleared by ShutdownBackgroundTask.
            _backgroundTask = new BackgroundUnlockerData
            {
                Rights = rights,
                TimeoutType = PalmPrintTypes.HasLongVerification(unlockStatus.SystemValidation) ? TimeoutType.RegularTimeout : TimeoutType.ShortTimeout,
                StartTaskImmediately = startTaskImmediately
            };

            // LongRunning gives the task its own thread, which suits the four-minute wait in
            // SubscriptionTask.
            StartBackgroundTask(_backgroundTask, SubscriptionTask, true);
        }

        /// <summary>
        /// Cancels the background task and optionally waits for it to finish
        /// </summary>
        public static void ShutdownBackgroundTask(bool bWaitForCompletion = true)
        {
            if (_backgroundTask != null)
            {
                // Cancelling wakes the four-minute wait in SubscriptionTask and aborts a pending
                // web request through GetResponseAsync.
                _backgroundTask.ShutdownToken.Cancel();

                if (bWaitForCompletion && !_backgroundTask.BackgroundTask.IsCompleted)
                {
                    _backgroundTask.BackgroundTask.Wait();
                }

                // Cleared even when not waiting, so a new task can start while the old one
                // finishes.
                _backgroundTask = null;
            }
        }

        /// <summary>
        /// Returns true if the background is still running, false otherwise
        /// </summary>
        /// <returns></returns>
        public static bool IsBackgroundTaskRunning()
        {
            return _backgroundTask != null && !_backgroundTask.BackgroundTask.IsCompleted;
        }

        /// <summary>
        /// Returns the main background task cancellation token
        /// </summary>
        public static CancellationTokenSource GetBackgroundTaskCancelToken()
        {
            return _backgroundTask?.ShutdownToken;
        }
        #endregion

        #region Renewal Routines

        /// <summary>
        /// Spin up a background task to either renew the subscription.
        /// Since we can have this even when we don't have a valid subscription, we need to get this from data not from Unlock Class.
        /// </summary>
        /// <param name="bt">A data structure with all the unlock information</param>
        public static (HttpStatusCode code, string errorCode) UnlockUpdateTaskNoWait(BackgroundUnlockerData bt)
        {
            var cancelToken = bt.ShutdownToken.Token;

            var code = HttpStatusCode.ServiceUnavailable;
            string errorCode = null;

            bt.Logger ??= new SecurityLogger(LogTag, bt.Rights.UnlockLogFilePath);

            try
            {
                if (cancelToken.IsCancellationRequested)
                {
                    // A cancellation before any work reports ServiceUnavailable.
                    return (code, null);
                }

                var unlockPath = bt.Rights.UnlockFilePath;
                // Commands without a case here, such as ValidateDate, leave the code at
                // ServiceUnavailable.
                switch (bt.Command)
                {
                    case BackgroundCommand.DeactivateUnlock:
                    {
                        bt.Logger.LogEvent("Requesting Unlock Deactivate: TimeoutType({1}), '{0}'", unlockPath, bt.TimeoutType.ToString());
                        (code, errorCode) = RequestUnlockDeactivate(bt);
                        break;
                    }

                    case BackgroundCommand.ActivateUnlockWithKey:
                    {
                        if (GetSystemInfo(bt, "Activate Unlock", out var palmPrint, out var sysInfo, out var errorStatusCode))
                        {
                            bt.Logger.LogEvent("Requesting Unlock Activation With Key: TimeoutType({1}), '{0}'", unlockPath, bt.TimeoutType.ToString());
                            (code, errorCode) = RequestUnlockActivation(bt, palmPrint, sysInfo);
                        }
                        else
                        {
                            code = errorStatusCode;
                        }

                        break;
                    }

                    case BackgroundCommand.RenewUnlock:
                    {
                        bt.Logger.LogEvent("Requesting Unlock Renewal: TimeoutType({1}), '{0}'", unlockPath, bt.TimeoutType.ToString());

                        (code, errorCode) = RequestUnlockRenewal(bt);

                        // 200, 204 and 410 all count as a completed check. The success and attempt
                        // times get the same instant and the attempt count is cleared.
                        switch (code)
                        {
                        case HttpStatusCode.OK:
                        case HttpStatusCode.NoContent:
                        case HttpStatusCode.Gone:
                        {
                            // We successfully checked for an Unlock Update
                            var now = DateTime.UtcNow;
                            SaveLastAutoUnlockUpdateSuccessfulCheckToDisk(bt.Rights, now);
                            SaveLastAutoUnlockUpdateAttemptToDisk(bt.Rights, now);

                            // this is just an additional safeguard
                            ClearAutoUnlockUpdatesAttemptedCountFromDisk(bt.Rights);
                            break;
                        }
                        }

                        break;
                    }

                    case BackgroundCommand.UpgradeUnlock:
                    {
                        if (GetSystemInfo(bt, "Upgrade Unlock", out var palmPrint, out var sysInfo, out var errorStatusCode))
                        {
                            // The tried flag is written before the request, so it stays set even
                            // if the request fails or throws.
                            bt.Logger.LogEvent("Requesting Upgrade Unlock: TimeoutType({0}), UnlockId={1}", bt.TimeoutType.ToString(), bt.Rights.GetUnlock().UnlockId.ToString());

                            // Save off the fact that we tried to do this when the user initiates the update, not when it completes
                            SaveAutoUpgradeTriedToDisk(bt.Rights);

                            (code, errorCode) = RequestUnlockUpgrade(bt, palmPrint, sysInfo);
                        }
                        else
                        {
                            code = errorStatusCode;
                        }
                        break;
                    }
                }

                bt.Logger.LogEvent("    Status Code: {0} ({1})", code, (int)code);
            }
            catch (Exception ex)
            {
                bt.Logger.LogException(ex, false);
                // Exceptions are logged and rethrown; the finally block still logs the exit.
                throw;
            }
            finally
            {
                if (cancelToken.IsCancellationRequested)
                {
                    bt.Logger.LogEvent("Background Unlock Request Canceled");
                }

                bt.Logger.LogEvent("Exiting Background Unlock Request");
            }

            return (code, errorCode);
        }

        private static bool GetSystemInfo(BackgroundUnlockerData bt, string logTag, out IPalmPrint palmPrint, out SystemInfo sysInfo, 
                                          out HttpStatusCode errorStatusCode)
        {
            errorStatusCode = HttpStatusCode.OK;

            var cancelToken = bt.ShutdownToken.Token;

            // What validations are available to us?
            var sysVal = bt.Rights.GetUnlock().SystemValidation;

            // The system is revalidated when it was never validated for subscriptions or lacks
            // internet access. The new value is persisted to the .info file.
            if (!PalmPrintTypes.HasSystemBeenValidatedForSubscriptions(sysVal) || !PalmPrintTypes.HasInternetAccess(sysVal))
            {
                bt.Logger.LogEvent(logTag + ": Re-validating System");
                sysVal = SystemInfo.ValidateSystemSubscription(bt.TimeoutType, bt.Rights.UnlockHost, cancelToken);
                SaveSystemValidationToDisk(bt.Rights, sysVal);
            }

            // An unreachable site ends with ServiceUnavailable before any palm print work.
            if (!PalmPrintTypes.IsUnlockSiteReachable(sysVal))
            {
                bt.Logger.LogEvent(logTag + ": Unlock Website not reachable");
                errorStatusCode = HttpStatusCode.ServiceUnavailable;
            }
            else if (!cancelToken.IsCancellationRequested)
            {
                palmPrint = bt.Rights.GetPalmPrint();
                // The palm print is rebuilt when it lacks the faster signature or is not a
                // PalmPrint2.
                if (!PalmPrintTypes.IsUsingFasterPalmPrintSignature(palmPrint) || !(palmPrint is PalmPrint2))
                {
                    bt.Logger.LogEvent(logTag + ": Re-creating faster palm print");

                    bt.Rights.ResetPalmPrint();
                    palmPrint = bt.Rights.GetPalmPrint();
                }

                if (!palmPrint.Any())
                {
                    bt.Logger.LogEvent(logTag + ": Unable to create a valid palm print");
                    errorStatusCode = HttpStatusCode.InternalServerError;
                }
                else if (!cancelToken.IsCancellationRequested)
                {
                    sysInfo = SystemInfo.Create(sysVal);
                    return true;
                }
            }

            // When cancellation stops the work, false is returned with errorStatusCode still OK.
            palmPrint = null;
            sysInfo = null;

            return false;
        }

        /// <summary>
        /// Spin up a background task to either renew the subscription.
        /// Since we can have this even when we don't have a valid subscription, we need to get this from data not from Unlock Class.
        /// </summary>
        /// <param name="d">Unlock data object that goes with this licence</param>
        public static (HttpStatusCode code, string errorCode) UnlockRenewalTask(object d)
        {
            var bt = (BackgroundUnlockerData)d;

            bt.Logger ??= new SecurityLogger(LogTag, bt.Rights.UnlockLogFilePath);

            bt.Logger.LogStartOfEvent();
            bt.Logger.LogEvent("Starting Background Renewal Request");

            // Same request logic as the automatic path, wrapped in its own start and end log
            // events.
            var retVal =  UnlockUpdateTaskNoWait(bt);

            bt.Logger.LogEndOfEvent();

            return retVal;
        }

        #endregion

        public enum DomainType
        {
            NoDomain = 0,
            DomainActive = 1,
            DomainInactive = 2,
        }

        public enum InternetType
        {
            NoDtServers = 0,
            NoDtsResponses = 1,
            DtsValid = 2,
        }
    }
}
