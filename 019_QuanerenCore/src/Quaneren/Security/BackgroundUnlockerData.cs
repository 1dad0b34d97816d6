/*
 * Plain holder for what a background task needs: the task yielding a status code and text, rights,
 * a shutdown token made up front, a command, a timeout kind defaulting to regular, a start flag, a
 * logger and a key.
 */
namespace Quaneren.Security
{
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    
    public class BackgroundUnlockerData
    {
        public Task<(HttpStatusCode, string)> BackgroundTask;
        public RightsManagementBase Rights;
        public CancellationTokenSource ShutdownToken = new CancellationTokenSource();
        public BackgroundCommand Command;
        public TimeoutType TimeoutType = TimeoutType.RegularTimeout;
        public bool StartTaskImmediately;
        public SecurityLogger Logger;
        public string ActivationKey;
    }
}
