/*
 * Turns a System.Drawing Bitmap into a WPF BitmapImage. It writes the bitmap as BMP into a memory
 * stream and loads that stream through the LoadAsImage extension. One shared instance serves both
 * XAML (through ProvideValue) and code (through the Converter property). Conversion back is not
 * supported.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Markup;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Converters
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class BitmapToImageSource : MarkupExtension, IValueConverter
    {
        private static BitmapToImageSource _converter;

        public static BitmapToImageSource Converter
        {
            get { return _converter ?? (_converter = new BitmapToImageSource()); }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a Bitmap, null included, yields null.
            if (!(value is Bitmap src))
                return null;

            return BitmapToBitmapImage(src);
        }

        /// <summary>
        /// Public so code can convert a bitmap without a binding. A null bitmap returns null.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage BitmapToBitmapImage(Bitmap src)
        {
            if (src == null)
                return null;

            var stream = new MemoryStream();

            // BMP is the intermediate encoding written into the memory stream before loading.
            src.Save(stream, ImageFormat.Bmp);

            return stream.LoadAsImage().Image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
