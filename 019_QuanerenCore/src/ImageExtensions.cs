/*
 * Loads WPF BitmapImages from a stream, a Uri or a URI string, and reports failure as a value
 * rather than as an exception. The three LoadAsImage overloads share one setup: IgnoreColorProfile
 * is always set, and the cache option defaults to OnLoad. An optional configurator runs before the
 * source is assigned, and the finished image is frozen when that is possible and requested.
 * Exceptions thrown during loading are caught into a BitmapImageResult.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Quaneren.Core {
    /// <summary>
    /// Holds either an image or the exception that stopped loading. Each constructor sets one and
    /// leaves the other null, and each rejects a null argument.
    /// </summary>
    public class BitmapImageResult
    {
        public BitmapImageResult(BitmapImage image) => Image = image ?? throw new ArgumentNullException(nameof(image));
        public BitmapImageResult(Exception exception) => Exception = exception ?? throw new ArgumentNullException(nameof(exception));

        public BitmapImage Image { get; }
        public Exception Exception { get; }
    }

    public static class ImageExtensions {
        public static BitmapImageResult LoadAsImage(this Stream stream,
            BitmapCreateOptions? createOptionsOverride = null,
            BitmapCacheOption? cacheOptionsOverride = null,
            Action<BitmapImage> configurator = null,
            bool freezeImage = true)
        {
            try {
                var image = new BitmapImage();
                image.BeginInit();

                // The override is ORed in, so it can add flags but cannot drop IgnoreColorProfile.
                image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile |
                                      (createOptionsOverride ?? BitmapCreateOptions.None);

                // OnLoad decodes the whole image at EndInit, so the image does not depend on the
                // source stream afterwards.
                image.CacheOption = cacheOptionsOverride ?? BitmapCacheOption.OnLoad;

                configurator?.Invoke(image);

                // For streams that are already memory streams, we don't want to make an extra copy of the image
                if (stream is MemoryStream memoryStream && memoryStream.Position > 0)
                {
                    // Only a MemoryStream positioned past 0 is rewound and used directly. One
                    // already at 0, or any other kind of stream, goes through ToMemoryStream.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    image.StreamSource = memoryStream;
                }
                else
                {
                    image.StreamSource = stream.ToMemoryStream();
                }

                image.EndInit();

                // A frozen image is read-only and can be used from threads other than the one that
                // created it.
                if (image.CanFreeze && freezeImage)
                    image.Freeze();

                return new BitmapImageResult(image);
            }
            catch (Exception ex) {
                return new BitmapImageResult(ex);
            }
        }

        public static BitmapImageResult LoadAsImage(this Uri uriSource,
            BitmapCreateOptions? createOptionsOverride = null,
            BitmapCacheOption? cacheOptionsOverride = null,
            Action<BitmapImage> configurator = null,
            bool freezeImage = true)
        {
            try {
                var image = new BitmapImage();
                image.BeginInit();

                image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile |
                                      (createOptionsOverride ?? BitmapCreateOptions.None);
                image.CacheOption = cacheOptionsOverride ?? BitmapCacheOption.OnLoad;

                configurator?.Invoke(image);

                image.UriSource = uriSource;
                image.EndInit();

                if (image.CanFreeze && freezeImage)
                    image.Freeze();

                return new BitmapImageResult(image);
            }
            catch (Exception ex) {
                return new BitmapImageResult(ex);
            }
        }

        /// <summary>
        /// The Uri is built outside the try, so a null or relative string throws instead of
        /// returning a failed result, unless ignoreErrors is set.
        /// </summary>
        public static BitmapImageResult LoadAsImage(this string uriString,
            BitmapCreateOptions? createOptionsOverride = null,
            BitmapCacheOption? cacheOptionsOverride = null,
            Action<BitmapImage> configurator = null,
            bool freezeImage = true,
            bool ignoreErrors = false)
        {
            // With ignoreErrors set, a string that is not an absolute URI, such as "images/a.png",
            // gives a result carrying a UriFormatException whose message is the string itself.
            if (ignoreErrors && !Uri.TryCreate(uriString, UriKind.Absolute, out _))
                return new BitmapImageResult(new UriFormatException(uriString));
            return new Uri(uriString, UriKind.Absolute).LoadAsImage(createOptionsOverride, cacheOptionsOverride, configurator, freezeImage);
        }
    }
}
