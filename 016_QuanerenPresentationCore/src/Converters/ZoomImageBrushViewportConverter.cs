/*
 * One-way converter that builds a tiled ImageBrush from a pattern bitmap recolored to one fixed
 * color. Each Convert call ignores its inputs and copies the pattern's pixels. It paints every
 * pixel whose alpha isn't zero with the color, keeping that pixel's alpha. It then returns a new
 * brush whose tile size is the pattern size divided by the CanvasManager's current ZoomFactor.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.Converters
{
	public class ZoomImageBrushViewportConverter : IValueConverter
    {
		private readonly CanvasManager _canvasManager;
		private readonly BitmapImage _pattern;
		private readonly Color _color;

		public ZoomImageBrushViewportConverter(CanvasManager canvasManager, BitmapImage pattern, Color color)
		{
			if (canvasManager == null || pattern == null)
				throw new NullReferenceException("A required dependency was null.");

			_canvasManager = canvasManager;
			_pattern = pattern;
			_color = color;
		}

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			// create duplicate pixel array
			var stride = (_pattern.PixelWidth * 4);
			// Four bytes per pixel, matching the Bgra32 layout used below: a 10x10 pattern gives a
			// stride of 40 and a 400-byte buffer.
			var sizePixels = _pattern.PixelHeight * stride;
			byte[] pixels = new byte[sizePixels];

			// copy the source, maintaining the alpha channel
			_pattern.CopyPixels(pixels, stride, 0);

			for (int i = 0; i < sizePixels; i += 4)
			{
				var blue = i;
				var green = i + 1;
				var red = i + 2;
				var alpha = i + 3;

				// this is where we swap the color, keeping the alpha channel
				if (pixels[alpha] != 0)
				{
					pixels[blue] = _color.B;
					pixels[green] = _color.G;
					pixels[red] = _color.R;
				}
			}

			// create a bitmap, assign pixels, create and return a brush
			var width = _pattern.PixelWidth;
			var height = _pattern.PixelHeight;
			var format = PixelFormats.Bgra32;

			BitmapSource bmp = BitmapSource.Create(width, height, 96, 96, format, null, pixels, stride);

            // The viewport is in absolute units: with a 10-pixel-wide pattern and a ZoomFactor of
            // 2, each tile spans 5 units.
            return new ImageBrush(bmp)
            {
                TileMode = TileMode.Tile,
				Viewport = new Rect(0,0, width / _canvasManager.ZoomFactor, height / _canvasManager.ZoomFactor),
				ViewportUnits = BrushMappingMode.Absolute
			};
		}

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
