/*
 * Implements the COM IOleMessageFilter interface and installs it on the calling thread with
 * CoRegisterMessageFilter. Register installs a new filter and Revoke removes the current one by
 * registering null. The previous filter handed back by each call is dropped, not restored.
 */
using System;
using System.Runtime.InteropServices;

namespace Quaneren.CadShot.UI
{
    /// <summary>
    /// An OLE message filter registered while the scanner (WIA) dialog runs: calls the scanner's
    /// COM server rejects because it is busy are retried instead of failing.
    /// </summary>
    internal class MessageFilter : IOleMessageFilter
    {
        private const int ServerCallIsHandled = 0;
        private const int PendingMessageWaitDefault = 2;
        private const int RetryImmediately = 99;
        private const int CancelCall = -1;
        private const int CallRejected = 2;

        public static void Register()
        {
            IOleMessageFilter old;
            // A message filter belongs to the calling thread and can only be registered on a
            // single-threaded apartment thread.
            CoRegisterMessageFilter(new MessageFilter(), out old);
        }

        public static void Revoke()
        {
            IOleMessageFilter old;
            CoRegisterMessageFilter(null, out old);
        }

        int IOleMessageFilter.HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo)
        {
            // Incoming calls are always accepted for processing.
            return ServerCallIsHandled;
        }

        int IOleMessageFilter.RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
        {
            // Under the COM rules a return from 0 to 99 retries the call at once and -1 cancels
            // it, so a reject type of 2 is retried and any other is cancelled.
            return dwRejectType == CallRejected ? RetryImmediately : CancelCall;
        }

        int IOleMessageFilter.MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType)
        {
            // Tells COM to keep waiting for the outgoing call while it handles only some kinds of
            // pending messages.
            return PendingMessageWaitDefault;
        }

        [DllImport("Ole32.dll")]
        private static extern int CoRegisterMessageFilter(IOleMessageFilter newFilter, out IOleMessageFilter oldFilter);
    }

    [ComImport, Guid("00000016-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IOleMessageFilter
    {
        /// <summary>
        /// PreserveSig returns these codes as plain ints instead of treating them as HRESULTs that
        /// raise exceptions.
        /// </summary>
        [PreserveSig]
        int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType);

        [PreserveSig]
        int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }
}
