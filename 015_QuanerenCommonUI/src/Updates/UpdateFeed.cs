using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Quaneren.Common.UI.Updates
{
    /// <summary>
    /// The products the update service reported on at the last query; saved as Update.feed.
    /// </summary>
    [Serializable]
    [XmlRoot("UpdateFeed")]
    public class UpdateFeed
    {
        public List<ProductUpdateInfo> Products = new List<ProductUpdateInfo>();

        /// <summary>
        /// The service only lists products it has something to tell about.
        /// </summary>
        public bool AnyUpdatesAvailable()
        {
            return Products.Count > 0;
        }

        /// <summary>
        /// Fills the feed from the products element of the service's reply and tells whether any
        /// update is available.
        /// </summary>
        public bool LoadFromJson(XElement productsElement)
        {
            Products = productsElement.Elements("item").Select(ProductUpdateInfo.FromJson).ToList();
            return AnyUpdatesAvailable();
        }

        /// <summary>
        /// Two feeds are equal when they save to the same XML.
        /// </summary>
        public bool FeedsEqual(UpdateFeed other)
        {
            return other != null && ToXml(this) == ToXml(other);
        }

        private static string ToXml(UpdateFeed feed)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(UpdateFeed)).Serialize(writer, feed);
                return writer.ToString();
            }
        }

        /// <summary>
        /// The files to keep in the download cache: the installers and documents the links point
        /// to, and the link icons.
        /// </summary>
        public List<string> BuildUrlList()
        {
            var links = Products.SelectMany(p => p.Links).ToList();
            return links
                .Where(l => DownloadManager.HasExtension(l.LinkUrl, DownloadManager.DownloadedExtensions))
                .Select(l => l.LinkUrl)
                .Concat(links.Where(l => !string.IsNullOrEmpty(l.IconUrl)).Select(l => l.IconUrl))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
    }
}
