/*
 * Finds devices and exchanges request/response messages with them over UDP port 9460. One shared
 * static UdpClient is reference-counted through command groups: StartCommandGroup raises a count,
 * EndCommandGroup lowers it and closes the client at zero, and application exit or deactivation
 * closes it only while no group is open. The sync and async discovery overloads pack their
 * arguments into a parameter object and run either a single-device search that returns the first
 * match, or a collection search that gathers every reply for a fixed time. Both searches send a
 * fixed request, either broadcast on per-interface sockets or sent unicast to one address. They
 * then poll those sockets at an interval of the wait time divided by 30, but never under 100 ms,
 * and turn replies into devices through BuildDeviceFromResponse. The send-and-wait methods accept
 * only a reply whose command id is the request's id with the top bit set, checked by the reader
 * together with the MAC address.
 */
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Quaneren.Core.CallabexDiscovery
{
    /// <summary>
    /// Every member is static, so the shared socket, the group count and the event registration are
    /// process-wide state.
    /// </summary>
    public class CallabexDiscoveryHelpers
    {
        /// <summary>
        /// SendUdpMessageAndWaitForResponse holds this lock across both its send and its wait, so
        /// only one request/response exchange on the shared client runs at a time. The other send
        /// methods do not take it.
        /// </summary>
        internal static readonly object ClientLock = new object();

        /// <summary>
        /// Polling loops compute their sleep as max(wait / SleepIntervalDivisor, MinSleepInterval).
        /// For example, 5000 ms gives 166 ms, 3000 ms gives 100 ms, and 90000 ms gives 3000 ms.
        /// </summary>
        internal const double MinSleepInterval = 100.0; //100ms
        internal const double SleepIntervalDivisor = 30.0; 

        // Default receive timeout in milliseconds.
        public const Int32 CallabexDiscoveryReceiveTimeout = 3000;
        public const Int32 CallabexDiscoveryHealthStatusTimeout = 10000;
        /// <summary>
        /// Length of a plain search in milliseconds. FindCallabexDeviceTask treats any search time
        /// other than this one as a restart wait and delays before it starts.
        /// </summary>
        public const Int32 CallabexDiscoverySearchTime = 5000;

        /// <summary>
        /// Delay run before searching whenever a short or long restart wait is requested.
        /// </summary>
        internal const Int32 CallabexPreRestartWaitTime = 20000;
        public const Int32 CallabexRestartWaitTime = 40000;
        internal const Int32 CallabexShortPostRestartWaitTime = 20000;
        internal const Int32 CallabexLongPostRestartWaitTime = 90000;
        /// <summary>
        /// Post-restart search time plus 3000 ms: 93000 ms for the long case and 23000 ms for the
        /// short case.
        /// </summary>
        public const Int32 CallabexFullRestartTime = CallabexLongPostRestartWaitTime + 3000; // give some extra time
        public const Int32 CallabexShortRestartTime = CallabexShortPostRestartWaitTime + 3000; // give some extra time

        /// <summary>
        /// Chooses how FindCallabexDeviceTask searches. NoRestartWait searches for 5000 ms.
        /// ShortRestartWait waits 20000 ms and then searches for 20000 ms, and LongRestartWait
        /// waits 20000 ms and then searches for 90000 ms. Both restart waits also broadcast the
        /// request again after every poll.
        /// </summary>
        public enum RestartWaitType
        {
            NoRestartWait = 0,
            ShortRestartWait = 1,
            LongRestartWait = 2,
        }

        /// <summary>
        /// Argument bundle passed as the single object state to Task.Factory.StartNew or straight
        /// to the task bodies. Devices is read only by the collection search; MacAddress, IpAddress
        /// and WaitForRestart are read only by the single-device search.
        /// </summary>
        private class FindCallabexDevicesParams<T>
        {
            public RestartWaitType WaitForRestart;
            public CallabexDiscoveryConstants.DiscoveryDeviceType SearchType;
            public CallabexNetworkSearchResults<T> Devices;
            public CancellationToken CancellationToken;
            public byte[] MacAddress;
            public IPAddress IpAddress;
        }

        /// <summary>
        /// Fixed discovery request that both search routines send, either broadcast or unicast.
        /// </summary>
        private static readonly byte[] CallabexDiscoveryRequest =
        {
            0x41, 0x6d, 0x78, 0, 0, 0, 0, 0x0c, 0x00, 0xae, 0x00, 0x01
        };

        /// <summary>
        /// Set on the first client creation so the Exit and Deactivated handlers are not attached
        /// again on later creations.
        /// </summary>
        private static bool _eventsRegistered;

        /// <summary>
        /// Number of open command groups. While it is above zero, DoneWithUdpClient leaves the
        /// shared client open.
        /// </summary>
        private static int _commandGroupCount;

        /// <summary>
        /// Guards the group count and the creation and closing of the shared client.
        /// </summary>
        private static readonly object CommandGroupLock = new object();

        /// <summary>
        /// Shared client returned by CreateUdpClient; null after CloseUdpClient.
        /// </summary>
        private static UdpClient _udpClient;

        /// <summary>
        /// Logs the innermost exception of a chain together with a context message; the send paths
        /// use it.
        /// </summary>
        private static void LogException(Exception exception, string additionalMessage)
        {
            Logger.LogException(Logger.GetInnerMostException(exception), null, (writer, data) => writer.WriteLine((string)data), additionalMessage);
        }

        public static UdpClient CreateUdpClient()
        {
            // A single shared client bound to port 9460 is reused until CloseUdpClient runs, or
            // until a caller closes it (its socket is then gone).
            if (_udpClient?.Client != null)
            {
                // A client whose socket has been closed has a null Client, so it falls through
                // here and is replaced.
                return _udpClient;
            }

            // On the first creation, attaches the handlers on the UI dispatcher; this expects
            // Application.Current to exist. The handlers release the client when the application
            // exits or loses focus, but only if no command group is open.
            if (!_eventsRegistered)
            {
                _eventsRegistered = true;
                Application.Current.Dispatcher?.Invoke(() =>
                {
                    Application.Current.Exit += OnApplicationExit;
                    Application.Current.Deactivated += OnApplicationDeactivated;
                });
            }

            lock (CommandGroupLock)
            {
                // Second check under the lock, so two threads that both passed the first check
                // create only one client.
                if (_udpClient?.Client != null)
                {
                    return _udpClient;
                }

                // The 3000 ms receive timeout makes a blocking Receive on this client fail with a
                // SocketException after 3 s instead of waiting forever.
                var result = new UdpClient(AddressFamily.InterNetwork)
                {
                    ExclusiveAddressUse = false, //must be false to share UDP
                    Client = { ReceiveTimeout = CallabexDiscoveryReceiveTimeout }
                };

                // Explicitly reuse an address so that multiple programs can receive the same broadcast.
                result.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                // Binds to every local interface on port 9460; unicast requests sent from this
                // socket get their replies on this same port.
                result.Client.Bind(new IPEndPoint(IPAddress.Any, 9460));

                _udpClient = result;

                return result;
            }
        }

        /// <summary>
        /// Callers hold CommandGroupLock. The client is closed whatever the count, and the count is
        /// reset to zero so it matches the closed state.
        /// </summary>
        private static void CloseUdpClient()
        {
            _commandGroupCount = 0;
            _udpClient?.Close();
            _udpClient = null;
        }

        /// <summary>
        /// Closes the shared client only when no command group is open. Monitor locks are
        /// reentrant, so EndCommandGroup can call this while it already holds the lock.
        /// </summary>
        private static void DoneWithUdpClient()
        {
            lock (CommandGroupLock)
            {
                if (_commandGroupCount == 0)
                {
                    CloseUdpClient();
                }
            }
        }

        /// <summary>
        /// Deactivated fires when the application loses focus, so an idle client is released then
        /// and is recreated on the next use.
        /// </summary>
        private static void OnApplicationDeactivated(object sender, EventArgs e)
        {
            DoneWithUdpClient();
        }

        private static void OnApplicationExit(object sender, ExitEventArgs e)
        {
            DoneWithUdpClient();
        }

        /// <summary>
        /// Only tests the field; a client whose socket was closed but not cleared still counts as
        /// present.
        /// </summary>
        public static bool HaveUdpClient()
        {
            return _udpClient != null;
        }

        /// <summary>
        /// Callers call this before using the shared client and call EndCommandGroup in a finally
        /// block, so the client cannot be closed by the application events while in use.
        /// </summary>
        public static void StartCommandGroup()
        {
            lock (CommandGroupLock)
            {
                _commandGroupCount++;
            }
        }

        /// <summary>
        /// The count is clamped so extra End calls never drive it negative. For example, with two
        /// groups open the first End leaves 1 and the client stays open; the second End leaves 0
        /// and the client is closed.
        /// </summary>
        public static void EndCommandGroup()
        {
            lock (CommandGroupLock)
            {
                _commandGroupCount--;
                if (_commandGroupCount <= 0)
                {
                    _commandGroupCount = 0;
                    DoneWithUdpClient();
                }
            }
        }

        private static CancellationToken GetCancelToken(CancellationToken? cancelToken)
        {
            // A missing token becomes CancellationToken.None, so the operation only ends through
            // its timeout or an exception.
            return cancelToken ?? CancellationToken.None;
        }

        /// <summary>
        /// Maps the requested device class to discovery flags. VisionProjectorController asks for
        /// both the Vision and Projector bits, and any unlisted type searches all devices.
        /// </summary>
        private static CallabexDiscoveryConstants.DiscoveryDeviceType SearchTypeFromCallabexDeviceType(Type callabexType)
        {
            if (callabexType == typeof(VisionSystemDevice))
                return CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision;
            if (callabexType == typeof(ProjectorController))
                return CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector;
            if (callabexType == typeof(VisionProjectorController))
                return CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision | CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector;
            if (callabexType == typeof(SmrtScreenDevice))
                return CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexSmrtScreen;
            if (callabexType == typeof(CallabexMotionController))
                return CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexMotionController;
            return CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexAllDevices;
        }

        public static void FindCallabexDevices<T>(
                CallabexDiscoveryConstants.DiscoveryDeviceType searchType,
                CallabexNetworkSearchResults<T> devices,
                CancellationToken? cancellationToken = null)
        {
            // Runs on the caller's thread and blocks for the full 5000 ms search, filling devices
            // as replies arrive.
            FindCallabexDevicesTask<T>(new FindCallabexDevicesParams<T>
            {
                WaitForRestart = RestartWaitType.NoRestartWait,
                SearchType = searchType,
                Devices = devices,
                CancellationToken = GetCancelToken(cancellationToken),
                MacAddress = null,
                IpAddress = null
            });
        }

        public static Task FindCallabexDevicesAsync<T>(
                CallabexDiscoveryConstants.DiscoveryDeviceType searchType,
                CallabexNetworkSearchResults<T> devices,
                CancellationToken cancellationToken)
        {
            var sp = new FindCallabexDevicesParams<T>
            {
                WaitForRestart = RestartWaitType.NoRestartWait,
                SearchType = searchType,
                Devices = devices,
                CancellationToken = cancellationToken,
                MacAddress = null,
                IpAddress = null
            };

            // The task body runs on the thread pool. A token already cancelled before the start
            // yields a cancelled task without running the search.
            return Task.Factory.StartNew(FindCallabexDevicesTask<T>, sp, cancellationToken);
        }

        public static T FindCallabexDevice<T>(
                string ipString,
                CallabexDiscoveryConstants.DiscoveryDeviceType deviceType,
                CancellationToken? cancellationToken = null) where T : CallabexUdpDevice
        {
            // An unparseable string returns null without sending anything.
            return IPAddress.TryParse(ipString, out IPAddress ipAddress) ? FindCallabexDevice<T>(ipAddress, deviceType, cancellationToken) : default;
        }

        public static Task<CallabexUdpDevice> FindCallabexDeviceAsync(
                string ipString,
                CallabexDiscoveryConstants.DiscoveryDeviceType deviceType,
                CancellationToken cancellationToken)
        {
            // When the string does not parse, the result is a null reference rather than a task.
            return IPAddress.TryParse(ipString, out IPAddress ipAddress) ? FindCallabexDeviceAsync(ipAddress, deviceType, cancellationToken) : null;
        }

        public static T FindCallabexDevice<T>(
                IPAddress ipAddress,
                CallabexDiscoveryConstants.DiscoveryDeviceType deviceType,
                CancellationToken? cancellationToken = null) where T : CallabexUdpDevice
        {
            // With an IP address and no restart wait, the request goes unicast from a fresh
            // socket, and replies from other senders are ignored. The as T cast turns a device of
            // another type into null.
            return FindCallabexDeviceTask(new FindCallabexDevicesParams<CallabexUdpDevice>
            {
                WaitForRestart = RestartWaitType.NoRestartWait,
                SearchType = deviceType,
                Devices = null,
                CancellationToken = GetCancelToken(cancellationToken),
                MacAddress = null,
                IpAddress = ipAddress
            }) as T;
        }

        public static Task<CallabexUdpDevice> FindCallabexDeviceAsync(
                IPAddress ipAddress,
                CallabexDiscoveryConstants.DiscoveryDeviceType deviceType,
                CancellationToken cancellationToken)
        {
            var sp = new FindCallabexDevicesParams<CallabexUdpDevice>
            {
                WaitForRestart = RestartWaitType.NoRestartWait,
                SearchType = deviceType,
                Devices = null,
                CancellationToken = cancellationToken,
                MacAddress = null,
                IpAddress = ipAddress
            };

            return Task<CallabexUdpDevice>.Factory.StartNew(FindCallabexDeviceTask, sp, cancellationToken);
        }


        public static T FindCallabexDevice<T>(
                byte[] macAddress,
                RestartWaitType waitForRestart,
                CancellationToken? cancellationToken = null) where T : CallabexUdpDevice
        {
            // The search type comes from T, so only replies whose device type overlaps T's flags
            // are accepted. Replies must also carry this MAC address.
            CallabexDiscoveryConstants.DiscoveryDeviceType searchType = SearchTypeFromCallabexDeviceType(typeof(T));

            return FindCallabexDeviceTask(new FindCallabexDevicesParams<CallabexUdpDevice>
            {
                WaitForRestart = waitForRestart,
                SearchType = searchType,
                Devices = null,
                CancellationToken = GetCancelToken(cancellationToken),
                MacAddress = macAddress,
                IpAddress = null
            }) as T;
        }

        public static Task<CallabexUdpDevice> FindCallabexDeviceAsync(
                byte[] macAddress,
                RestartWaitType waitForRestart,
                CancellationToken cancellationToken)
        {
            // Searches every device type for the given MAC address.
            return FindCallabexDeviceAsync(macAddress, CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexAllDevices, waitForRestart, cancellationToken);
        }

        public static Task<CallabexUdpDevice> FindCallabexDeviceAsync(
                byte[] macAddress,
                CallabexDiscoveryConstants.DiscoveryDeviceType searchType,
                RestartWaitType waitForRestart,
                CancellationToken cancellationToken)
        {
            var sp = new FindCallabexDevicesParams<CallabexUdpDevice>
            {
                WaitForRestart = waitForRestart,
                SearchType = searchType,
                Devices = null,
                CancellationToken = cancellationToken,
                MacAddress = macAddress,
                IpAddress = null
            };

            return Task<CallabexUdpDevice>.Factory.StartNew(FindCallabexDeviceTask, sp, cancellationToken);
        }

        // IPAddress and/or MacAddress must be non-null
        public static T FindCallabexDevice<T>(
                IPAddress ipAddress,
                byte[] macAddress,
                CallabexDiscoveryConstants.DiscoveryDeviceType deviceType,
                CancellationToken? cancellationToken = null) where T : CallabexUdpDevice
        {
            // When a MAC address is given, replies are matched by it. The IP address then only
            // chooses the unicast target, because the source-address check in PollUdpPortForDevice
            // applies only when no MAC address is given.
            return FindCallabexDeviceTask(new FindCallabexDevicesParams<CallabexUdpDevice>
            {
                WaitForRestart = RestartWaitType.NoRestartWait,
                SearchType = deviceType,
                Devices = null,
                CancellationToken = GetCancelToken(cancellationToken),
                MacAddress = macAddress,
                IpAddress = ipAddress
            }) as T;
        }

        // IPAddress and/or MacAddress must be non-null
        public static Task<CallabexUdpDevice> FindCallabexDeviceAsync(
                IPAddress ipAddress,
                byte[] macAddress,
                CallabexDiscoveryConstants.DiscoveryDeviceType deviceType,
                CancellationToken cancellationToken)
        {
            var sp = new FindCallabexDevicesParams<CallabexUdpDevice>
            {
                WaitForRestart = RestartWaitType.NoRestartWait,
                SearchType = deviceType,
                Devices = null,
                CancellationToken = cancellationToken,
                MacAddress = macAddress,
                IpAddress = ipAddress
            };

            return Task<CallabexUdpDevice>.Factory.StartNew(FindCallabexDeviceTask, sp, cancellationToken);
        }

        public static T FindCallabexDevice<T>(
                CallabexUdpDevice callabexDevice,
                CancellationToken? cancellationToken = null) where T : CallabexUdpDevice
        {
            // Reuses the device's own search type, MAC address and IP address, so the reply must
            // come from the same MAC address.
            return FindCallabexDeviceTask(new FindCallabexDevicesParams<CallabexUdpDevice>
            {
                WaitForRestart = RestartWaitType.NoRestartWait,
                SearchType = callabexDevice.SearchType,
                Devices = null,
                CancellationToken = GetCancelToken(cancellationToken),
                MacAddress = callabexDevice.MacAddress,
                IpAddress = callabexDevice.IpAddress
            }) as T;
        }

        public static Task<CallabexUdpDevice> FindCallabexDeviceAsync(
                CallabexUdpDevice callabexDevice,
                CancellationToken cancellationToken)
        {
            var sp = new FindCallabexDevicesParams<CallabexUdpDevice>
            {
                WaitForRestart = RestartWaitType.NoRestartWait,
                SearchType = callabexDevice.SearchType,
                Devices = null,
                CancellationToken = cancellationToken,
                MacAddress = callabexDevice.MacAddress,
                IpAddress = callabexDevice.IpAddress
            };

            return Task<CallabexUdpDevice>.Factory.StartNew(FindCallabexDeviceTask, sp, cancellationToken);
        }

        private static CallabexUdpDevice FindCallabexDeviceTask(object startParams)
        {
            // The cast requires the parameter object to have been built with CallabexUdpDevice as
            // its type argument, which every caller here does.
            var param = (FindCallabexDevicesParams<CallabexUdpDevice>) startParams;
            RestartWaitType waitForRestart = param.WaitForRestart;
            CallabexDiscoveryConstants.DiscoveryDeviceType searchType = param.SearchType;
            CancellationToken cancellationToken = param.CancellationToken;
            byte[] macAddress = param.MacAddress;
            IPAddress ipAddress = param.IpAddress;

            // The group is held for the whole search, and the EndCommandGroup in finally may close
            // the shared client if no other group is open.
            StartCommandGroup();
            var udpClientList = new List<UdpClient>();

            try
            {
                int searchTime = CallabexDiscoverySearchTime;

                // Example: LongRestartWait sets the search to 90000 ms, which differs from 5000 ms
                // and so triggers the 20000 ms pre-wait below.
                switch (waitForRestart)
                {
                    case RestartWaitType.ShortRestartWait:
                        searchTime = CallabexShortPostRestartWaitTime;
                        break;
                    case RestartWaitType.LongRestartWait:
                        searchTime = CallabexLongPostRestartWaitTime;
                        break;
                }

                // Cancelling during this delay throws OperationCanceledException, which the catch
                // below swallows, so the method returns null.
                if (searchTime != CallabexDiscoverySearchTime)
                {
                    //if waiting for restart (short (20 secs) or long (90 secs)) then wait for those 20 seconds before actually start searching
                    Task.Delay(CallabexPreRestartWaitTime, cancellationToken).Wait(cancellationToken);
                }

                var timeSpan = TimeSpan.FromMilliseconds(searchTime);
                // For a plain 5000 ms search this gives 166 ms between polls.
                var sleepTime = (int)Math.Max(timeSpan.TotalMilliseconds / SleepIntervalDivisor, MinSleepInterval);

                // With a restart wait, the request is broadcast even when an IP address is known.
                if (ipAddress != null && waitForRestart == RestartWaitType.NoRestartWait)
                {
                    //If ipAddress was supplied then send directly to the address
                    var udpClient = new UdpClient(AddressFamily.InterNetwork)
                    {
                        ExclusiveAddressUse = false,
                        //must be false to share UDP
                    };
                    udpClient.Client.SetSocketOption(
                        SocketOptionLevel.Socket,
                        SocketOptionName.ReuseAddress,
                        true);
                    udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, 9460));
                    udpClientList.Add(udpClient);

                    SendUdpMessage(udpClient, ipAddress, CallabexDiscoveryRequest);
                }
                else
                {
                    //Clients have network interface cards, and callabex devices may be connected to a different NIC than the
                    //one bound by the UdpClient constructor. Sending data to a NIC/LAN that we haven't bound to will fail
                    //when routing, hence, we'll bind a UDP client to each NIC and send the CallabexDiscovery request to each LAN
                    udpClientList = BroadcastToNics(CallabexDiscoveryRequest);
                }

                // This task completes at the deadline or when the token is cancelled, and that
                // ends the polling loop.
                var waitTask = Task.Delay(timeSpan, cancellationToken);
                while (!waitTask.IsCompleted)
                {
                    foreach (var udpClient in udpClientList)
                    {
                        // Reading only when data is queued keeps Receive from blocking the loop.
                        if (udpClient.Available > 0)
                        {
                            // The first reply that passes the filters returns at once; finally
                            // still closes the sockets and ends the group.
                            var callabexDevice = PollUdpPortForDevice<CallabexUdpDevice>(udpClient, searchType, ipAddress, macAddress, null);
                            if (callabexDevice != null)
                                return callabexDevice;
                        }
                    }

                    // Sleeps up to sleepTime, returns early if the deadline passes, and throws
                    // OperationCanceledException if the token is cancelled.
                    waitTask.Wait(sleepTime, cancellationToken);

                    // A restarting device can come back with a different address, so each cycle
                    // broadcasts the request again on every socket.
                    if (waitForRestart != RestartWaitType.NoRestartWait && !cancellationToken.IsCancellationRequested)
                    {
                        //after each wait, send another message as a broadcast message because the connection to the original
                        //IP address was probably severed with the restart.
                        foreach (var udpClient in udpClientList)
                            SendUdpMessage(udpClient, IPAddress.Broadcast, CallabexDiscoveryRequest);
                    }

                    // Cancellation ends the search through the same silent catch as a cancelled
                    // wait.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new OperationCanceledException();
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exc)
            {
                // Any other failure is logged and rethrown to the caller, or into the returned
                // Task for the async overloads.
                Logger.LogException(exc, null, null);
                throw;
            }
            finally
            {
                CloseSocketList(udpClientList);
                EndCommandGroup();
            }

            // Reached on timeout or cancellation when no matching reply arrived.
            return null;
        }

        /// <summary>
        /// Collection search: it never returns early and gathers every reply for the full 5000 ms.
        /// It sleeps only after a pass in which no socket had data, so bursts of replies are
        /// drained without delay. It opens no command group because it uses only its own
        /// per-interface sockets.
        /// </summary>
        private static void FindCallabexDevicesTask<T>(object startParams)
        {
            var param = (FindCallabexDevicesParams<T>) startParams;
            CallabexDiscoveryConstants.DiscoveryDeviceType searchType = param.SearchType;
            CallabexNetworkSearchResults<T> devices = param.Devices;
            CancellationToken cancellationToken = param.CancellationToken;

            var timeSpan = TimeSpan.FromMilliseconds(CallabexDiscoverySearchTime);
            var sleepTime = (int)Math.Max(timeSpan.TotalMilliseconds / SleepIntervalDivisor, MinSleepInterval);

            List<UdpClient> udpClientList = null;
            try
            {
                udpClientList = BroadcastToNics(CallabexDiscoveryRequest);

                var waitTask = Task.Delay(timeSpan, cancellationToken);
                while (!waitTask.IsCompleted)
                {
                    bool foundSomething = false;
                    foreach (var udpClient in udpClientList)
                    {
                        if (udpClient.Available > 0)
                        {
                            foundSomething = true;
                            // PollUdpPortForDevice adds or replaces matching devices in the
                            // collection itself; the return value is not needed here.
                            PollUdpPortForDevice(udpClient, searchType, null, null, devices);
                        }
                    }

                    if (!foundSomething)
                    {
                        waitTask.Wait(sleepTime, cancellationToken);
                    }

                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new OperationCanceledException();
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, null, null);
                throw;
            }
            finally
            {
                // The list is still null if BroadcastToNics threw, and CloseSocketList accepts
                // null.
                CloseSocketList(udpClientList);
            }
        }

        /// <summary>
        /// Blocks for one datagram from any sender. A datagram that fails the reader's MAC or
        /// command-id check is consumed and null is returned.
        /// </summary>
        private static CallabexDiscoveryReader ReadEndPoint(UdpClient udpClient, uint commandId, byte[] macAddress)
        {
            var endPoint = new IPEndPoint(IPAddress.Any, 0);
            var reader = new CallabexDiscoveryReader(udpClient.Receive(ref endPoint));
            if (!reader.ValidateCallabexMessage(macAddress, commandId))
            {
                return null;
            }

            return reader;
        }

        /// <summary>
        /// Listens on the shared client, so it catches replies to requests that were sent from that
        /// client.
        /// </summary>
        private static CallabexDiscoveryReader WaitForUdpResponse(
                uint commandId, 
                byte[] macAddress, 
                CancellationToken? cancellationToken = null,
                int msTimeOut = CallabexDiscoveryReceiveTimeout)
        {
            // https://stackoverflow.com/questions/368793/proper-way-to-check-udp-data-available

            try
            {
                StartCommandGroup();
                UdpClient udpClient = CreateUdpClient();

                var timeSpan = TimeSpan.FromMilliseconds(msTimeOut);
                var sleepTime = (int)Math.Max(timeSpan.TotalMilliseconds / SleepIntervalDivisor, MinSleepInterval);
                CancellationToken actualCancelToken = GetCancelToken(cancellationToken);

                // Replies carry the request id with the top bit set; for example, 0x00000012
                // becomes 0x80000012.
                commandId |= 0x80000000; // Response command ID.

                var delayTask = Task.Delay(timeSpan, actualCancelToken);
                while (!delayTask.IsCompleted)
                {
                    // Sleeps only when nothing is queued; otherwise it drains every queued
                    // datagram and returns the first valid one.
                    if (udpClient.Available <= 0)
                    {
                        delayTask.Wait(sleepTime, actualCancelToken);
                    }
                    else
                    {
                        //there is something
                        //read the data while it's there
                        do
                        {
                            CallabexDiscoveryReader reader = ReadEndPoint(udpClient, commandId, macAddress);
                            if (reader != null)
                            {
                                return reader;
                            }

                        } while (udpClient.Available > 0);
                    }
                }

                // After the deadline, one more drain picks up datagrams that arrived during the
                // last sleep. On cancellation this is skipped, because the wait throws first.
                while (udpClient.Available > 0)
                {
                    CallabexDiscoveryReader reader = ReadEndPoint(udpClient, commandId, macAddress);
                    if (reader != null)
                    {
                        return reader;
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, null, null);
                throw;
            }
            finally
            {
                // Pairs with the StartCommandGroup above; the shared client survives only if an
                // outer group is still open.
                EndCommandGroup();
            }

            return null;
        }

        /// <summary>
        /// Broadcasts the message on every interface socket and closes those sockets at once,
        /// without reading any reply. Returns the message's command id, or 0 if building or sending
        /// the message threw.
        /// </summary>
        public static uint SendUdpBroadcastMessage(CallabexDiscoveryWriter request)
        {
            List<UdpClient> broadcastClients = null;
            uint commandId = 0;
            try
            {
                byte[] message = request.ToMessage();
                broadcastClients = BroadcastToNics(message);
                commandId = message.ReadCommandId();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, null, null);
            }
            finally
            {
                CloseSocketList(broadcastClients);
            }

            return commandId;
        }

        /// <summary>
        /// Broadcasts and then listens on the same per-interface sockets until the timeout,
        /// returning the first reply that matches the response id and the request's MAC address.
        /// Unlike the other waits, failures are logged and null is returned instead of rethrowing.
        /// </summary>
        public static CallabexDiscoveryReader SendUdpBroadcastMessageAndWaitForResponse(
                CallabexDiscoveryWriter request,
                CancellationToken? cancellationToken = null,
                int msTimeOut = CallabexDiscoveryReceiveTimeout)
        {
            List<UdpClient> broadcastClients = null;
            try
            {
                byte[] message = request.ToMessage();
                broadcastClients = BroadcastToNics(message);
                var commandId = message.ReadCommandId();

                var timeSpan = TimeSpan.FromMilliseconds(msTimeOut);
                var sleepTime = (int)Math.Max(timeSpan.TotalMilliseconds / SleepIntervalDivisor, MinSleepInterval);
                CancellationToken actualCancelToken = GetCancelToken(cancellationToken);

                commandId |= 0x80000000; // Response command ID.

                var delayTask = Task.Delay(timeSpan, actualCancelToken);
                while (!delayTask.IsCompleted)
                {
                    foreach (UdpClient udpClient in broadcastClients)
                    {
                        if (udpClient.Available > 0)
                        {
                            CallabexDiscoveryReader reader = ReadEndPoint(udpClient, commandId, request.MacAddress);
                            if (reader != null)
                            {
                                return reader;
                            }
                        }
                    }

                    delayTask.Wait(sleepTime, actualCancelToken);
                }

                // Final pass after the deadline, for replies that arrived during the last sleep.
                foreach (UdpClient udpClient in broadcastClients)
                {
                    if (udpClient.Available > 0)
                    {
                        CallabexDiscoveryReader reader = ReadEndPoint(udpClient, commandId, request.MacAddress);
                        if (reader != null)
                        {
                            return reader;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, null, null);
            }
            finally
            {
                CloseSocketList(broadcastClients);
            }

            return null;
        }

        /// <summary>
        /// Accepts a null list and null entries, so finally blocks can call it whatever point setup
        /// reached.
        /// </summary>
        private static void CloseSocketList(List<UdpClient> socketList)
        {
            if (socketList != null)
            {
                foreach (UdpClient udpClient in socketList)
                {
                    udpClient?.Close();
                }
            }
        }

        /// <summary>
        /// Creates one socket per address from GetBroadcastIpAddresses. Each socket is bound to
        /// that address on port 9460 and sends the message to the limited broadcast address, so the
        /// request leaves through every interface.
        /// </summary>
        private static List<UdpClient> BroadcastToNics(byte[] message)
        {
            var udpClientList = new List<UdpClient>();

            var broadcastIpAddresses = NetworkUtilities.GetBroadcastIpAddresses();
            foreach (IPAddress ipAddress in broadcastIpAddresses)
            {
                UdpClient udpClient = null;
                try
                {
                    udpClient = new UdpClient(AddressFamily.InterNetwork)
                    {
                        EnableBroadcast = true,
                        ExclusiveAddressUse = false, //must be false to share UDP
                    };
                    udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    udpClient.Client.Bind(new IPEndPoint(ipAddress, 9460));

                    var endPoint = new IPEndPoint(IPAddress.Broadcast, 9460);
                    udpClient.Send(message, message.Length, endPoint);

                    // Only sockets that bound and sent successfully are kept. An address that
                    // fails is logged and skipped, so the list can be empty, and the callers then
                    // simply wait out their time.
                    udpClientList.Add(udpClient);
                }
                catch (Exception exc)
                {
                    (udpClient)?.Close();

                    Logger.LogException(exc, null, null);
                }
            }

            return udpClientList;
        }

        /// <summary>
        /// Reads one datagram and, for an IP-only search, drops replies whose sender is not that
        /// address. Valid devices are merged into devices when a collection is given, and the
        /// device is returned either way.
        /// </summary>
        private static CallabexUdpDevice PollUdpPortForDevice<T>(
                UdpClient udpClient,
                CallabexDiscoveryConstants.DiscoveryDeviceType searchType,
                IPAddress ipAddress,
                byte[] macAddress,
                CallabexNetworkSearchResults<T> devices)
        {
            if (udpClient.Available <= 0)
            {
                return null;
            }

            var endPoint = new IPEndPoint(IPAddress.Any, 9460);
            byte[] bytes = udpClient.Receive(ref endPoint);

            if (macAddress == null && ipAddress != null && !endPoint.Address.Equals(ipAddress))
            {
                // Got something from somewhere other than the requested address.
                return null;
            }

            CallabexUdpDevice device = BuildDeviceFromResponse(searchType, macAddress, bytes);
            if (device != null && devices != null)
            {
                // The collection is changed on the UI dispatcher, and Invoke blocks this thread
                // until the update is done. Duplicate detection relies on IndexOf and the device
                // type's equality.
                Application.Current.Dispatcher?.Invoke(() =>
                {
                    var index = devices.IndexOf(device);
                    if (index < 0)
                    {
                        devices.Add(device);
                    }
                    else if (!devices[index].SupportsCallabexDiscoveryProtocol)
                    {
                        // We'll add new feedback devices to the collection, but replace existing devices only when it's
                        // replacing AutoDiscovery with CallabexDiscovery (i.e. only when the existing devices don't support
                        // ADP and the new one does).
                        devices[index] = device;
                    }
                });
            }

            return device;
        }

        #region Construct Device

        /// <summary>
        /// Maps the device signature in a reply to discovery flags. Two signatures both mean
        /// SmrtScreen, and any unrecognised signature maps to CallabexAllDevices, which the caller
        /// treats as an unknown type.
        /// </summary>
        private static CallabexDiscoveryConstants.DiscoveryDeviceType HexDeviceTypeToDiscoveryDeviceType(uint hexDevType)
        {
            return hexDevType switch
            {
                1449751346u => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision,
                1450397810u => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision | CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector,
                1349676906u => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector,
                1380995923u or 1399681652u => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexSmrtScreen,
                1131703410u => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexTableController,
                1131180611u => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexMotionController,
                _ => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexAllDevices,
            };
        }

        /// <summary>Parse a message received from a device that supports CallabexDiscovery into a device.</summary>
        /// <param name="searchType">The type of device to return (CallabexProjector or CallabexVision).</param>
        /// <param name="macAddress">Optional filter to get a specific device.</param>
        /// <param name="data">The message received from the device on the CALLABEX discovery socket.</param>
        /// <returns>The device that sent the discovery message.</returns>
        private static CallabexUdpDevice BuildDeviceFromResponse(
                CallabexDiscoveryConstants.DiscoveryDeviceType searchType,
                byte[] macAddress,
                byte[] data)
        {
            try
            {
                // Fields are read in a fixed order: signature, length, protocol version, MAC
                // address, device signature, supported bits, three addresses and the name. The
                // remaining bytes go to CreateDevice through the same reader.
                var reader = new CallabexDiscoveryReader(data);
                uint sig = reader.ReadSignature();
                if (sig != 1097693184u)
                {
                    return null;
                }

                var msgLength = reader.ReadInt32();
                // Lengths from 39 to 1472 inclusive are accepted; anything outside that range
                // drops the reply.
                if (msgLength < 39 || msgLength > 1472)
                {
                    return null;
                }

                var feedbackProtocolVersion = reader.ReadUInt32();
                if (feedbackProtocolVersion != 2158886913u)
                {
                    // Unknown feedback protocol; can't process.
                    return null;
                }

                byte[] responseMacAddress = reader.ReadMacAddress();
                if (macAddress != null && !macAddress.SequenceEqual(responseMacAddress))
                {
                    return null;
                }

                uint devSig = reader.ReadSignature();
                var devType = HexDeviceTypeToDiscoveryDeviceType(devSig);
                // An unknown device type is accepted only by an all-devices search. A known type
                // must share a bit with the search type; for example, a Vision|Projector search
                // accepts a Projector reply but not a SmrtScreen reply.
                if (devType == CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexAllDevices)
                {
                    if (searchType != CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexAllDevices)
                        return null;
                }
                else if ((devType & searchType) == 0)
                {
                    return null;
                }

                var discoveryInfo = new CallabexDiscoveryInfo
                {
                    MacAddress = responseMacAddress,
                    DevSig = devSig,
                    SupportedBits = reader.ReadUInt32(),
                    IpAddress = reader.ReadIpAddress(),
                    SubnetMask = reader.ReadIpAddress(),
                    GatewayIp = reader.ReadIpAddress(),
                    ComputerName = reader.ReadByteString()
                };
                return CallabexDiscoveryManager.CreateDevice(discoveryInfo, reader);
            }
            catch (Exception exc)
            {
                // A malformed datagram is logged and yields null, so one bad reply does not end a
                // search.
                Logger.LogException(exc, null, null);
                return null;
            }
        }

        #endregion

        public static bool SendUdpMessage(IPAddress address, CallabexDiscoveryWriter request)
        {
            // Builds the message from the writer and sends it through the shared client.
            return SendUdpMessage(address, request.ToMessage());
        }

        public static bool SendUdpMessage(IPAddress address, byte[] message)
        {
            try
            {
                // The group keeps the shared client open during the send; if no other group is
                // open, the finally block closes it right afterwards.
                StartCommandGroup();
                UdpClient udpClient = CreateUdpClient();

                return SendUdpMessage(udpClient, address, message);
            }
            finally
            {
                EndCommandGroup();
            }
        }

        /// <summary>
        /// Sends to port 9460 at the given address. A failure is logged with that address and
        /// reported as false rather than thrown.
        /// </summary>
        public static bool SendUdpMessage(UdpClient udpClient, IPAddress address, byte[] message)
        {
            var success = true;
            try
            {
                var endPoint = new IPEndPoint(address, 9460);
                udpClient.Send(message, message.Length, endPoint);
            }
            catch (Exception exc)
            {
                success = false;
                LogException(exc, $"Exception Sending CallabexDiscovery Message to {address}");
            }

            return success;
        }

        public static CallabexDiscoveryReader SendUdpMessageAndWaitForResponse(
                IPAddress address,
                CallabexDiscoveryWriter request,
                CancellationToken? cancellationToken = null,
                int msTimeOut = CallabexDiscoveryReceiveTimeout)
        {
            // The writer's MAC address becomes the filter that the reply must match.
            return SendUdpMessageAndWaitForResponse(address, request.MacAddress, request.ToMessage(), cancellationToken, msTimeOut);
        }

        public static CallabexDiscoveryReader SendUdpMessageAndWaitForResponse(
                IPAddress address,
                byte[] macAddress,
                byte[] message,
                CancellationToken? cancellationToken = null,
                int msTimeOut = CallabexDiscoveryReceiveTimeout)
        {
            // Only allow one data exchange at a time.
            lock (ClientLock)
            {
                // The command id is read before the try block so the error log can show it in hex.
                var commandId = message.ReadCommandId();

                try
                {
                    // This group and the nested one in WaitForUdpResponse take the count to 2 and
                    // back to 1. That keeps the shared client open between the send and the wait,
                    // so the reply arrives on the socket that sent the request.
                    StartCommandGroup();
                    var udpClient = CreateUdpClient();

                    var endPoint = new IPEndPoint(address, 9460);
                    udpClient.Send(message, message.Length, endPoint);

                    // Cancellation returns null silently. Other failures are logged with the
                    // command id and address, and null is returned, so callers see null for
                    // timeout, cancellation and error alike.
                    return WaitForUdpResponse(commandId, macAddress, cancellationToken, msTimeOut);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception exc)
                {
                    LogException(exc, $"SendUdpMessageAndWaitForResponse Message 0x{commandId:X8} to {address}.");
                }
                finally
                {
                    EndCommandGroup();
                }
            }

            return null;
        }
    }
}
