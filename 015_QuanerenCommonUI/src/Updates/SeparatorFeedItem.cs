/*
 * A feed item carrying nothing beyond its owning dialog.
 */
using System.Reflection;

namespace Quaneren.Common.UI.Updates
{
	[Obfuscation(Exclude = true)]
	public class SeparatorFeedItem : BaseFeedItem
	{
		internal SeparatorFeedItem(UpdateNotificationDialog owner)
			: base(owner)
		{
		}
	}
}
