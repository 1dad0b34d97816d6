using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Common.UI.Updates
{
    /// <summary>
    /// What the update service tells about one product: its installed and new versions, links and
    /// messages.
    /// </summary>
    [Serializable]
    public class ProductUpdateInfo
    {
        public string Key;
        public string Name;
        public string CurVer;
        public string NewVer;
        public List<LinkInfo> Links = new List<LinkInfo>();
        public List<MessageInfo> Messages = new List<MessageInfo>();

        /// <summary>
        /// Reads one product of the service's JSON reply, given as XML by the JSON reader (arrays
        /// hold "item" elements).
        /// </summary>
        internal static ProductUpdateInfo FromJson(XElement element)
        {
            return new ProductUpdateInfo
            {
                Key = (string)element.Element(nameof(Key)),
                Name = (string)element.Element(nameof(Name)),
                CurVer = (string)element.Element(nameof(CurVer)),
                NewVer = (string)element.Element(nameof(NewVer)),
                Links = element.Element(nameof(Links))?.Elements("item").Select(LinkInfo.FromJson).ToList() ?? new List<LinkInfo>(),
                Messages = element.Element(nameof(Messages))?.Elements("item").Select(MessageInfo.FromJson).ToList() ?? new List<MessageInfo>()
            };
        }
    }
}
