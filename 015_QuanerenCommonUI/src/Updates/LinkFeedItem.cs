/*
 * Supplies display data for one link entry in the update list: its text, its URL as a tooltip, an
 * icon, and a command that opens the link. The icon comes from a cached copy of the link's icon
 * URL when one exists. Otherwise a named 32x32 image is chosen from the link's extension or,
 * failing that, from the product key. Opening prefers the cached local copy of the link target
 * over the URL itself and reports any failure in an error box.
 */
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Quaneren.Common.UI.Updates
{
	[Obfuscation(Exclude = true)]
	public class LinkFeedItem : BaseFeedItem
	{
		private readonly LinkInfo _linkInfo;
		private readonly ProductUpdateInfo _productInfo;

		private const int IconWidth = 32;
		private const int IconHeight = 32;

		internal LinkFeedItem(UpdateNotificationDialog owner, LinkInfo linkInfo, ProductUpdateInfo productInfo)
			: base(owner)
		{
			this._linkInfo = linkInfo;
			this._productInfo = productInfo;
		}

		public string Text
		{
			get
			{
				return _linkInfo.LinkText;
			}
		}
		
		public ImageSource LinkIcon
		{
			get
			{
				if (!string.IsNullOrEmpty(this._linkInfo.IconUrl))
				{
					var pathToIcon = string.Empty;
					try
					{
						// Only a file already in the download cache is used here. An icon URL that
						// hasn't been cached falls through to the named icons below rather than
						// being fetched.
						if (DownloadManager.DoesCacheFileExist(this.Rights, this._linkInfo.IconUrl, out pathToIcon))
						{
							var icoUri = new Uri(pathToIcon);

							if (FileUtilities.HasExtension(pathToIcon, ".ico"))
							{
								var decoder = BitmapDecoder.Create(icoUri, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
								// A multi-size .ico is searched for a frame of exactly 32x32
								// pixels; when none matches, the file is loaded as an ordinary
								// image instead.
								var icoFrame = decoder.Frames.FirstOrDefault(f => f.PixelWidth == IconWidth && f.PixelHeight == IconHeight);
								if (icoFrame != null)
								{
									return icoFrame;
								}
							}

							var imageLoadResult = icoUri.LoadAsImage();
							return imageLoadResult.Image;
						}
					}
					catch
					{
						// Any decode or load failure deletes the cached file and shows no icon;
						// pathToIcon may still be empty if the cache lookup itself threw.
						FileUtilities.DeleteFile(pathToIcon);
						return null;
					}
				}

				var iconName = string.Empty;
				if (FileUtilities.HasExtension(this._linkInfo.LinkUrl, ".exe"))
				{
					// Updater Icon
					iconName = "AlignHorizontal";
				}
				else if (DownloadManager.HasExtension(this._linkInfo.LinkUrl, DownloadManager.DocumentExtensions))
				{
					// Manual Icon
					iconName = "Help";
				}
				else
				{
					// Software Icon
					iconName = ProductIdToIconName(this._productInfo.Key);
				}

				return BindImageExtension.Get(iconName, IconWidth, IconHeight, this.Owner) as ImageSource;
			}
		}

		public string LinkToolTip
		{
			get
			{
				return this._linkInfo.LinkUrl;
			}
		}

		private void OpenUrlInBrowser()
		{
			try
			{
				var urlToOpen = this._linkInfo.LinkUrl;

				if (DownloadManager.DoesCacheFileExist(this.Rights, urlToOpen, out var filename))
				{
					urlToOpen = filename;
				}

				System.Diagnostics.Process.Start(urlToOpen);
			}
			catch (Exception exception)
			{
				UniformMessageBox.ShowError(string.Format(UpdateManagerResources.UrlErrorMsg, exception.Message, this._linkInfo.LinkUrl));
			}
		}

		private RelayCommand _openUrlInBrowserCommand;
		public RelayCommand OpenUrlInBrowserCommand
		{
			get
			{
				return this._openUrlInBrowserCommand ??
					(this._openUrlInBrowserCommand = new RelayCommand(this.OpenUrlInBrowser));
			}
		}
	}
}
