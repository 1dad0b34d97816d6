/*
 * Supplies the text and icon of a plain message entry in the update list, with the icon taken from
 * the system icon set.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Interop;

namespace Quaneren.Common.UI.Updates
{
	[Obfuscation(Exclude = true)]
	public class MessageFeedItem : BaseFeedItem
	{
		private readonly MessageInfo _messageInfo;

		internal MessageFeedItem(UpdateNotificationDialog owner, MessageInfo messageInfo) : base(owner)
		{
			this._messageInfo = messageInfo;
		}

		public string MsgText
		{
			get
			{
				return this._messageInfo.MsgTxt;
			}
		}
		
		public System.Windows.Media.ImageSource MsgIcon
		{
			get
			{
				if (_messageInfo.MsgType == MsgBoxImageType.None)
				{
					return null;
				}

				try
				{
					// The message type's enum name is looked up as a public static property of
					// SystemIcons. A name with no such property leaves propertyInfo null, and the
					// resulting exception is caught so no icon is shown.
					var propertyInfo = typeof(System.Drawing.SystemIcons).GetProperty(
							_messageInfo.MsgType.ToString(),
							System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public
						);

					var value = propertyInfo.GetValue(obj: null, index: null) as System.Drawing.Icon;

					return Imaging.CreateBitmapSourceFromHIcon(
							value.Handle,
							Int32Rect.Empty,
							System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
					);
				}
				catch
				{
					return null;
				}
			}
		}
	}
}
