/*
 * Supplies one product entry: a formatted new-version headline, the current and new version
 * strings, and a 32x32 icon whose name is looked up from the product key through the base class's
 * mapping.
 */
using Quaneren.Presentation.Core.MarkupExtensions;
using System.Reflection;

namespace Quaneren.Common.UI.Updates
{
	[Obfuscation(Exclude = true)]
	public class ProductFeedItem : BaseFeedItem
	{
		public readonly ProductUpdateInfo ProductInfo;

		internal ProductFeedItem(UpdateNotificationDialog owner, ProductUpdateInfo productInfo)
			: base(owner)
		{
			this.ProductInfo = productInfo;
		}

		public string ProductText
		{
			get
			{
				// The product name is inserted into the resource format string.
				return string.Format(UpdateManagerResources.NewVersAvailable, ProductInfo.Name);
			}
		}

		public string CurVersionText
		{
			get
			{
				return this.ProductInfo.CurVer;
			}
		}

		public string NewVersionText
		{
			get
			{
				return this.ProductInfo.NewVer;
			}
		}

		public System.Windows.Media.ImageSource ProductIcon
		{
			get
			{
				return BindImageExtension.Get(ProductIdToIconName(ProductInfo.Key), 32, 32, this.Owner) as System.Windows.Media.ImageSource;
			}
		}
	}
}
