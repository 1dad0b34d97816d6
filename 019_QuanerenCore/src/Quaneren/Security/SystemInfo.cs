using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Quaneren.Security
{
    /// <summary>
    /// Collection of system and network information.
    /// </summary>
    public sealed class SystemInfo
    {
        internal SystemInfo(byte systemValidation)
        {
            // The interface ID is read before anything else so a machine with no usable adapter
            // still gets Guid.Empty rather than failing.
            NetworkMachineId = GetNetworkGuid(true);

            Microsoft.VisualBasic.Devices.ComputerInfo computerInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();

            UserName = System.Windows.Forms.SystemInformation.UserName;
            DomainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
            ComputerName = System.Windows.Forms.SystemInformation.ComputerName;
            UICulture = computerInfo.InstalledUICulture.ToString();
            MonitorCount = System.Windows.Forms.SystemInformation.MonitorCount;
            // TotalPhysicalMemory is in bytes; dividing by 1024 * 1024 gives megabytes, so
            // 17179869184 bytes becomes 16384.
            TotalPhysicalMemory = (uint)(computerInfo.TotalPhysicalMemory / (1024 * 1024));

            // The caller supplies the validation byte as is; no connectivity check runs on this
            // path.
            SystemSubscriptionValidation = systemValidation;
        }

        /// <summary>
        /// Chains to the byte constructor with 0 to collect identity first, then overwrites the
        /// validation result with a live check.
        /// </summary>
        internal SystemInfo(TimeoutType systemValidationTimeout)
            : this((byte)0)
        {
            // This check uses the default host and passes no cancellation token.
            SystemSubscriptionValidation = ValidateSystemSubscription(systemValidationTimeout);
        }

        internal SystemInfo(Guid networkMachineId, string userName, string domainName, string computerName, string uiCulture, int monitorCount,
            uint totalPhysicalMemory, byte systemValidation)
        {
            NetworkMachineId = networkMachineId;
            UserName = userName;
            DomainName = domainName;
            ComputerName = computerName;
            UICulture = uiCulture;
            MonitorCount = monitorCount;
            TotalPhysicalMemory = totalPhysicalMemory;
            SystemSubscriptionValidation = systemValidation;
        }


        /// <summary>
        /// Gets the system when there is no internet connection.
        /// </summary>
        /// <returns></returns>
        public static SystemInfo CreateNoInternet()
        {
            // A value of 1 sets only the lowest bit, the same bit a successful connection sets in
            // ValidateSystemSubscription.
            return new SystemInfo((byte)1);
        }


        public static SystemInfo Create(byte systemValidation)
        {
            return new SystemInfo(systemValidation);
        }

        /// <summary>
        /// Gets the System Info.
        /// </summary>
        /// <returns></returns>
        public static SystemInfo Create(TimeoutType systemValidationTimeout, System.Threading.CancellationToken? cancelToken = default)
        {
            byte systemValidation = ValidateSystemSubscription(systemValidationTimeout, UnlockHost.UseLiveHost, cancelToken);
            // Returns null when cancellation was requested, even though validation has already
            // finished; callers must handle a null result.
            if (!cancelToken.HasValue || !cancelToken.Value.IsCancellationRequested)
                return new SystemInfo(systemValidation);
            return null;
        }

        /// <summary>
        /// Gets the system validation result.
        /// </summary>
        /// <param name="systemValidationTimeout"></param>
        /// <returns></returns>
        public static byte ValidateSystemSubscription(TimeoutType systemValidationTimeout, 
            UnlockHost unlockHost = UnlockHost.UseLiveHost,
            System.Threading.CancellationToken? cancelToken = default)
        {
            // Stays 0 when the connection check fails, so every other flag depends on being
            // connected.
            byte systemValidation = 0;
            // The timer spans only the connection check, so the slow-response flag reflects
            // network latency alone.
            System.Diagnostics.Stopwatch timer = System.Diagnostics.Stopwatch.StartNew();
            bool connected = SubscriptionSupport.ValidateComputerConnection(
                systemValidationTimeout, unlockHost,
                out var domainType, out var internetType, out var remoteDesktop, cancelToken);
            timer.Stop();
            if (connected)
            {
                // Bit 1 marks a successful connection.
                systemValidation |= 1;

                switch (domainType)
                {
                    case SubscriptionSupport.DomainType.DomainActive:
                        // An active domain sets 6, bits 2 and 4 together; an inactive domain sets
                        // bit 2 only, so bit 4 alone never appears.
                        systemValidation |= 6;
                        break;
                    case SubscriptionSupport.DomainType.DomainInactive:
                        systemValidation |= 2;
                        break;
                }

                // Bit 8 is set only for the DtsValid internet type.
                if (internetType == SubscriptionSupport.InternetType.DtsValid)
                    systemValidation |= 8;

                // Bit 16 marks a remote desktop session.
                if (remoteDesktop)
                    systemValidation |= 16;

                // Bit 32 marks a check that took longer than 1.5 seconds; for example, 2.1 seconds
                // sets it and 0.9 seconds does not.
                if(timer.Elapsed.TotalSeconds > 1.5)
                    systemValidation |= 32;
            }

            return systemValidation;
        }

        /// <summary>
        /// Gets the network interfaces.
        /// </summary>
        public static void GetNetworkInterface(List<NetworkInterface> hardWired, List<NetworkInterface> wifi, List<NetworkInterface> other, bool onlyUp = true)
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // With onlyUp set, adapters that are not operational are skipped, so the sets
                // change as links go up and down.
                if (onlyUp && ni.OperationalStatus != OperationalStatus.Up)
                    continue;
                // An adapter without an ID cannot become a machine identifier, so it is dropped.
                if(string.IsNullOrEmpty(ni.Id))
                    continue;

                switch(ni.NetworkInterfaceType)
                {
                    case NetworkInterfaceType.Loopback:
                        // Loopback adapters go in no list.
                        break; //throw out
                    case NetworkInterfaceType.Wireless80211:
                        wifi.Add(ni);
                        break;
                    default:
                        // Only types whose name contains "Ethernet" are sorted further; other
                        // types fall through to the break and go in no list.
                        if(ni.NetworkInterfaceType.ToString().IndexOf("Ethernet", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            string description = ni.Description;
                            if (!string.IsNullOrEmpty(description))
                            {
                                // Adapters described as TeamViewer or Bluetooth are left out of
                                // every list.
                                if (description.IndexOf("TeamViewer", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                    description.IndexOf("Bluetooth", StringComparison.OrdinalIgnoreCase) >= 0)
                                    continue;
                                // Virtual adapters go to the lowest-priority list so they are
                                // chosen only when no physical adapter exists.
                                if (description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    other.Add(ni);
                                    continue;
                                    
                                }
                                int index = description.IndexOf("VPN", StringComparison.OrdinalIgnoreCase);
                                //only count VPN when it stands as a separate word
                                if (index >= 0)
                                {
                                    // The characters on both sides of "VPN" must be a space or a
                                    // string end, so "My VPN" matches but "VPNet" does not.
                                    if ((index == 0 || description[index - 1] == ' '))
                                    {
                                        index += 3;
                                        if (index >= description.Length || description[index] == ' ')
                                        {
                                            other.Add(ni);
                                            continue;
                                        }
                                    }
                                }
                            }
                            // Ethernet adapters with no description, or one that matches none of
                            // the filters, count as hard wired.
                            hardWired.Add(ni);
                            break;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// This network GUID uses the id of the first hard wired, wifi or other network interface.  When more than one network interface is active, 
        /// then these IDs are sorted alphabetically and the first value is used.  This value is constant and can be relied upon to use in subscriber validation of 
        /// computer equipped with more than one active network interface card.
        /// </summary>
        /// <param name="onlyUp"></param>
        /// <returns></returns>
        public static Guid GetNetworkGuid(bool onlyUp = true)
        {
            List<NetworkInterface> hardWired = new List<NetworkInterface>();
            List<NetworkInterface> wifi = new List<NetworkInterface>();
            List<NetworkInterface> other = new List<NetworkInterface>();
            GetNetworkInterface(hardWired, wifi, other, onlyUp);
            List<NetworkInterface> nics = null;
            // Hard wired adapters win over wifi, and wifi over other, so the chosen group does not
            // depend on enumeration order.
            if (hardWired.Any())
                nics = hardWired;
            else if (wifi.Any())
                nics = wifi;
            else if (other.Any())
                nics = other;

            Guid networkMachineId = Guid.Empty;
            if (nics != null)
            {
                //Sort GUIDs alphabetically. In the case that more than one network is active when the PalmPrint is created we need a consistant result
                nics.Sort((x, y) => string.Compare(x.Id, y.Id, StringComparison.Ordinal));
                NetworkInterface firstCard = nics.FirstOrDefault();
                if (firstCard != null)
                    Guid.TryParse(firstCard.Id, out networkMachineId);
            }
            return networkMachineId;
        }

        /// <summary>
        /// Determines if the computer has an active ethernet connection, gateway with an IP address.
        /// </summary>
        /// <returns></returns>
        public static bool AnyNetworkInterfaceCardsActive()
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Up)
                    continue;
                if (string.IsNullOrEmpty(ni.Id))
                    continue;
                // Unlike GetNetworkInterface, only the exact Ethernet and Wireless80211 types
                // count here.
                if (ni.NetworkInterfaceType != NetworkInterfaceType.Ethernet &&
                    ni.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
                    continue;

                IPInterfaceProperties properties = ni.GetIPProperties();
                GatewayIPAddressInformation gate = properties.GatewayAddresses.FirstOrDefault();
                if (gate != null)
                {
                    // Get ip address
                    foreach (UnicastIPAddressInformation unicastAddress in properties.UnicastAddresses)
                    {
                        // An adapter counts only if it has a gateway and at least one IPv4 unicast
                        // address; IPv6-only adapters return false.
                        if (unicastAddress.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }



        #region Properties

        /// <summary>
        /// Network unique identifier for computer.  When multiple active network interface cards are found, they are sorted alphabetically by their ID.
        /// This ID is constant and can be used to further subscription management.
        /// </summary>
        public readonly Guid NetworkMachineId;

        /// <summary>
        /// Currently logged on User.
        /// </summary>
        public readonly string UserName;

        ///<summary>
        ///Gets the domain in which the computer is registered.
        /// </summary>
        public readonly string DomainName;

        /// <summary>
        /// Gets the computer name. 
        /// </summary>
        public readonly string ComputerName;

        /// <summary>
        /// Gets the Culture setting of the computer.
        ///</summary>
        public readonly string UICulture;

       
        /// <summary>
        /// Gets the number of monitors attached to the computer. 
        /// </summary>
        public readonly int MonitorCount;

        /// <summary>
        /// Gets the total physical memory of the computer in megabytes.
        /// </summary>
        public readonly uint TotalPhysicalMemory;

        ///<summary>
        ///Gets a byte value that indicates the results of the system subscription authorization attempt.  Values are contained in Quaneren.Security.SubscriptionSupport.
        ///</summary>
        public readonly byte SystemSubscriptionValidation;
        #endregion
    }
}
