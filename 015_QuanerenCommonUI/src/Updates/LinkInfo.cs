using System;
using System.Xml.Linq;

namespace Quaneren.Common.UI.Updates
{
    /// <summary>
    /// A link of the update feed: an installer, a document or a web page, with an optional icon.
    /// </summary>
    [Serializable]
    public class LinkInfo
    {
        public string LinkText;
        public string LinkUrl;
        public string IconUrl;

        internal static LinkInfo FromJson(XElement element)
        {
            return new LinkInfo
            {
                LinkText = (string)element.Element(nameof(LinkText)),
                LinkUrl = (string)element.Element(nameof(LinkUrl)),
                IconUrl = (string)element.Element(nameof(IconUrl))
            };
        }
    }
}
