/*
 * Builds a small solid-colour bitmap, 16×16 unless a size is given, from an HSLColor for use as an
 * icon swatch. A null colour falls back to red. Conversion back is not supported.
 */
using System;
using System.Drawing;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Converters
{
    [ValueConversion(typeof(HSLColor), typeof(ImageSource))]
    public class ImageSourceFromColor : MarkupExtension, IValueConverter
    {
        private static ImageSourceFromColor _imageSourceFromColor;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _imageSourceFromColor ?? (_imageSourceFromColor = new ImageSourceFromColor());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var color = (HSLColor)value ?? HSLColor.Red;
            // When given, the parameter must be a System.Drawing.Size, whose integer Width and
            // Height size the bitmap.
            var iconSize = (Size?)parameter ?? new Size(16, 16);
            var pixelFormat = PixelFormats.Bgr32;
            // Stride rounded up to whole bytes: 16 pixels × 32 bits = 512 bits, (512 + 7) / 8 = 64
            // bytes per row, and 64 × 16 = 1024 bytes for the default icon.
            var rowBytes = (iconSize.Width * pixelFormat.BitsPerPixel + 7) / 8;
            var totalBytes = rowBytes * iconSize.Height;
            var bytes = new byte[totalBytes];

            // Each 4-byte pixel is written in Bgr32 order: blue, green, red, then a fourth byte,
            // filled here with the alpha.
            for (var i = 0; i < totalBytes; i += 4)
            {
                var indexBlue = i;
                var indexGreen = i + 1;
                var indexRed = i + 2;
                var indexAlpha = i + 3;
                bytes[indexRed] = color.Color.R;
                bytes[indexGreen] = color.Color.G;
                bytes[indexBlue] = color.Color.B;
                bytes[indexAlpha] = color.Color.A;
            }

            // 96 DPI on both axes. Bgr32 needs no palette, hence null.
            return System.Windows.Media.Imaging.BitmapSource.Create(iconSize.Width, iconSize.Height, 96, 96, pixelFormat, null, bytes, rowBytes);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
