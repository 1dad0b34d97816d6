using System;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Quaneren.Security;

namespace Quaneren.Common.UI.Updates
{
    /// <summary>
    /// Asks the update service, beside the unlock service (SubscriptionSupport's server, whose root
    /// the appSettings value UnlockServer can give), what is new for the listed products. The
    /// service replies in JSON with a "products" array.
    /// </summary>
    internal static class QueryUpdateInfo
    {
        private const string UpdatesCommand = "updates";
        private const int TimeoutMs = 30000;

        /// <summary>
        /// The request names the unlock id and each product id and version as query values, for
        /// example updates?unlockId=...&amp;product=Workflowv3&amp;version=3.1.0.0. A custom staging
        /// host URL, when given, replaces the staging host.
        /// </summary>
        public static Uri BuildRequestUri(bool queryStagingHost, Guid unlockId, string customStagingHostUrl, string[] productVersionList)
        {
            var path = queryStagingHost && !string.IsNullOrWhiteSpace(customStagingHostUrl)
                ? new Uri(new Uri(customStagingHostUrl), UpdatesCommand)
                : SubscriptionSupport.BuildServerPath(UpdatesCommand, queryStagingHost ? UnlockHost.UseStagingHost : UnlockHost.UseLiveHost);

            var query = new StringBuilder("unlockId=" + Uri.EscapeDataString(unlockId.ToString()));
            for (var index = 0; index + 1 < productVersionList.Length; index += 2)
            {
                query.Append("&product=" + Uri.EscapeDataString(productVersionList[index]));
                query.Append("&version=" + Uri.EscapeDataString(productVersionList[index + 1]));
            }

            return new UriBuilder(path) { Query = query.ToString() }.Uri;
        }

        /// <summary>
        /// Returns the reply as XML (the JSON reader's form: the root element is "root", arrays
        /// hold "item" elements), or null when the service sent nothing. Failures throw.
        /// </summary>
        public static XElement RequestUpdateInfo(bool queryStagingHost, Guid unlockId, string customStagingHostUrl, string[] productVersionList)
        {
            var uri = BuildRequestUri(queryStagingHost, unlockId, customStagingHostUrl, productVersionList);
            UpdateManager.LogEvent("Querying {0}", uri);

            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "GET";
            request.Accept = "application/json";
            request.Timeout = TimeoutMs;

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                if (stream == null || response.ContentLength == 0)
                {
                    return null;
                }
                using (var reader = JsonReaderWriterFactory.CreateJsonReader(stream, XmlDictionaryReaderQuotas.Max))
                {
                    return XElement.Load(reader);
                }
            }
        }
    }
}
