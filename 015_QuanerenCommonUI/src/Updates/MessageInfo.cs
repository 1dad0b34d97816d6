using System;
using System.Xml.Linq;

namespace Quaneren.Common.UI.Updates
{
    /// <summary>
    /// A message of the update feed with its icon.
    /// </summary>
    [Serializable]
    public class MessageInfo
    {
        public string MsgTxt;
        public MsgBoxImageType MsgType;

        internal static MessageInfo FromJson(XElement element)
        {
            // A missing or unrecognised MsgType, matched case-insensitively, falls back to the
            // enum's default value; a missing MsgTxt stays null.
            Enum.TryParse((string)element.Element(nameof(MsgType)), true, out MsgBoxImageType msgType);
            return new MessageInfo
            {
                MsgTxt = (string)element.Element(nameof(MsgTxt)),
                MsgType = msgType
            };
        }
    }
}
