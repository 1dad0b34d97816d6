/*
 * Converts points between on-screen, deskewed-image and table coordinates, and builds a deskewed
 * bitmap from a skewed source image. Each conversion works through a Digitizer loaded with the
 * calibration's raw data; FromTable takes table coordinates to skewed coordinates and ToTable is
 * used the other way. The bitmap builders measure the circle spacing from calibration quads and
 * walk a sampled grid of output pixels in parallel. Each output pixel is mapped through FromTable,
 * and the source colour found there is copied into a Bgr24 buffer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quaneren.CadShot.Core;
using Quaneren.Mathematics;

namespace Quaneren.CadShot
{
	public static class Transforms
	{
		public static Point2d GetPixelCoordinates(Point2d screenCoordinates, CadShotImage image, System.Windows.Controls.Image rendered)
		{
			var digitizer = new Digitizer();
			digitizer.SetCalibration(image.CalibrationData.GetRawData());

			// The point is first converted from container units to a pixel position in the
			// deskewed bitmap, with Y counted from the bottom.
			var pointFromScreen = PointFromScreen(screenCoordinates, image.DeskewedImage, rendered);

			// Dividing by a Point2d of the per-axis PixelsPerInch values turns the pixel position
			// into inches.
			var point = pointFromScreen /
						new Point2d(image.PixelsPerInchX,
									image.PixelsPerInchY);

				var center = new Point2d(image.DeskewedImage.Width / 96.0 / 2.0,
										 image.DeskewedImage.Height / 96.0 / 2.0);

				// Coordinates are made relative to the image centre before FromTable maps them.
				var offsetFromCenter = point - center;
				return digitizer.FromTable(offsetFromCenter);
		}

		public static Point2d PointFromScreen(Point2d point, BitmapSource image, System.Windows.Controls.Image container)
		{
			// Example: a 2000x1000 bitmap shown in a 500x250 container gives a scale of 4 on each
			// axis, so the point (10, 20) becomes (40, 1000 - 80) = (40, 920).
			var scaleFactor = new Point2d(image.PixelWidth / container.ActualWidth,
										  image.PixelHeight / container.ActualHeight);
			var screenPoint = new Point2d(point.X * scaleFactor.X,
										  image.PixelHeight - (point.Y * scaleFactor.Y));

			return screenPoint;
		}

		public static System.Collections.Generic.IEnumerable<Point2d> Deskew(this System.Collections.Generic.IEnumerable<Point2d> poly, Digitizer digitizer, Point2d center)
		{
			return poly.Select(point => point.Deskew(digitizer, center));
		}

		/// <summary>
		/// ToTable maps the coordinates, and the result is shifted by center; Skew below subtracts
		/// center before calling FromTable.
		/// </summary>
		public static Point2d Deskew(this Point2d coordinates, Digitizer digitizer, Point2d center)
		{

			var coords = digitizer.ToTable(coordinates);
			return center + new Point2d(coords.X, coords.Y);
		}

		public static System.Collections.Generic.IEnumerable<Point2d> Skew(this System.Collections.Generic.IEnumerable<Point2d> poly, Digitizer digitizer, Point2d center)
		{
			return poly.Select(point => point.Skew(digitizer, center));
		}

		public static Point2d Skew(this Point2d deskewedCoordinates, Digitizer digitizer, Point2d center)
		{
			var tablePoint = deskewedCoordinates - center;

			tablePoint = digitizer.FromTable(tablePoint);

			return tablePoint;
		}

		/// <summary>
		/// sampleSize thins the output: only every sampleSize-th grid position is computed, so the
		/// result is about 1/sampleSize of the full grid on each axis.
		/// </summary>
		public static BitmapSource Deskew(this BitmapSource source, CalibrationData calibrationData, int sampleSize)
		{
			var digitizer = new Digitizer();
			digitizer.SetCalibration(calibrationData.GetRawData());

			// The measured spacing is truncated to whole pixels. One spacing between neighbouring
			// circles becomes intDotScale output pixels, so with a scale of 20 and 11 circles
			// across, the grid is 20 * 10 = 200 pixels wide.
			var intDotScale = (int) GetDotScale(calibrationData);

			var skewedWidth = intDotScale*(calibrationData.NumberOfCirclesX - 1);
			var skewedHeight = intDotScale*(calibrationData.NumberOfCirclesY - 1);

			// The grid's origin is placed half a table width and half a table height left of and
			// below the table centre, so grid pixel (0, 0) maps to that table corner.
			var skewedOriginOffset = new Point2d(-calibrationData.TableWidth/2, -calibrationData.TableHeight/2);
			var inchesPerPixel = new Point2d(calibrationData.HorizontalCircleSpacing/intDotScale,
											 calibrationData.VerticalCircleSpacing/intDotScale);

			// The source is copied with an unpadded stride of width * bytes per pixel, which
			// SampleBgrColor also uses to find the image width.
			var sourceBytesPerPixel = source.Format.BitsPerPixel/8;
			var sourceStride = source.PixelWidth*sourceBytesPerPixel;
			var sourceByteLength = (source.PixelHeight)*sourceStride;

			var sourceBytes = new byte[sourceByteLength];
			source.CopyPixels(sourceBytes, sourceStride, 0);

			var outputWidth = skewedWidth/sampleSize;
			var outputHeight = skewedHeight/sampleSize;
			var outputStride = outputWidth*3;
			var outputByteLength = outputHeight*outputStride;
			var outputBytes = new byte[outputByteLength];

			// GetPixelSpace is given the grid size minus sampleSize. With a 200-pixel grid and
			// sampleSize 2 it yields x = 0, 2, …, 196, which become output columns 0 to 98 of a
			// 100-pixel row. Column 99 and the last row are not written and stay as zero bytes.
			var results = GetPixelSpace(skewedWidth - sampleSize, skewedHeight - sampleSize, sampleSize)
				.AsParallel()
				.Select(point => new
								 {
									point,
									tableCoordinate = new Point2d(point.X*inchesPerPixel.X + skewedOriginOffset.X,
												   point.Y*inchesPerPixel.Y + skewedOriginOffset.Y)
								 })
				.Select(tmp1 => new
								{
									tmp1, skewedCoordinate = digitizer.FromTable(tmp1.tableCoordinate)
								})
				.Select(tmp2 => new
								{
									tmp2, 
									originalColor = SampleBgrColor(sourceBytes, 
															 sourceStride, 
															 sourceBytesPerPixel, 
															 tmp2.skewedCoordinate)
								})
				.Select(tmp3 => new
								{
									Point = tmp3.tmp2.tmp1.point/sampleSize, 
									Color = tmp3.originalColor
								});
			// Each grid point maps to its own output offset, so the parallel writes never touch
			// the same bytes.
			results.ForAll(sample =>
            {
				var offsetIntoOutput = ((int) sample.Point.Y*outputStride) + ((int) sample.Point.X*3);
				outputBytes[offsetIntoOutput] = sample.Color.Blue;
				outputBytes[offsetIntoOutput + 1] = sample.Color.Green;
				outputBytes[offsetIntoOutput + 2] = sample.Color.Red;
			});

			// Example: a scale of 20 with a circle spacing of 0.5 and sampleSize 2 gives 20 / (0.5
			// * 2) = 20 pixels per unit.
			var dpiX = (intDotScale*1.0)/(calibrationData.HorizontalCircleSpacing*sampleSize);
			var dpiY = (intDotScale*1.0)/(calibrationData.VerticalCircleSpacing*sampleSize);

			var result = BitmapSource.Create(outputWidth, outputHeight,
											 // DPI of the image (inverse of the width of a pixel in inches)
											 dpiX, dpiY,
											 // Formatting options
											 PixelFormats.Bgr24, null,
											 // byte array of the image
											 outputBytes,
											 // Length of one pixel line, the stride length. Need to use this due to
											 // DWORD padding in .BMP data
											 outputStride);

			return result;
		}

		/// <summary>
		/// Runs the same sampling as Deskew but reports progress to the BackgroundWorker and checks
		/// for cancellation on every sample.
		/// </summary>
		public static BitmapSource DeskewAsync(DeskewImageData data, BackgroundWorker worker, DoWorkEventArgs e)
		{
			var source = data.Source;
			var calibrationData = data.CalibrationData;
			var sampleSize = data.SampleSize;
			var digitizer = new Digitizer();
			digitizer.SetCalibration(calibrationData.GetRawData());

			var intDotScale = (int)GetDotScale(calibrationData);

			var skewedWidth = intDotScale * (calibrationData.NumberOfCirclesX - 1);
			var skewedHeight = intDotScale * (calibrationData.NumberOfCirclesY - 1);

			var skewedOriginOffset = new Point2d(-calibrationData.TableWidth / 2, -calibrationData.TableHeight / 2);
			var inchesPerPixel = new Point2d(calibrationData.HorizontalCircleSpacing / intDotScale,
											 calibrationData.VerticalCircleSpacing / intDotScale);
			var sourceBytesPerPixel = source.Format.BitsPerPixel / 8;
			var sourceStride = source.PixelWidth * sourceBytesPerPixel;
			var sourceByteLength = (source.PixelHeight) * sourceStride;
			var sourceBytes = new byte[sourceByteLength];
			source.CopyPixels(sourceBytes, sourceStride, 0);

			var outputWidth = skewedWidth / sampleSize;
			var outputHeight = skewedHeight / sampleSize;
			var outputStride = outputWidth * 3;

			var outputByteLength = outputHeight * outputStride;
			var outputBytes = new byte[outputByteLength];

			var results = GetPixelSpace(skewedWidth - sampleSize, skewedHeight - sampleSize, sampleSize)
				.AsParallel()
				.Select(point => new
				{
					point,
					tableCoordinate = new Point2d(point.X*inchesPerPixel.X + skewedOriginOffset.X,
												  point.Y*inchesPerPixel.Y + skewedOriginOffset.Y)
				})
				.Select(tmp1 => new
				{
					tmp1,
					skewedCoordinate = digitizer.FromTable(tmp1.tableCoordinate)
				})
				.Select(tmp2 => new
				{
					tmp2,
					originalColor = SampleBgrColor(sourceBytes,
													sourceStride,
													sourceBytesPerPixel,
													tmp2.skewedCoordinate)
				})
				.Select(tmp3 => new
				{
					Point = tmp3.tmp2.tmp1.point / sampleSize,
					Color = tmp3.originalColor
				});

			var highestPercentageReached = 0;
			results.ForAll(sample =>
			{
				// Once cancellation is requested, later samples are skipped and e.Cancel is set.
				// The query still runs to the end, and a bitmap is still created and returned.
				if (worker.CancellationPending)
				{
					e.Cancel = true;
				}
				else
				{
					var offsetIntoOutput = ((int)sample.Point.Y * outputStride) + ((int)sample.Point.X * 3);
					outputBytes[offsetIntoOutput] = sample.Color.Blue;
					outputBytes[offsetIntoOutput + 1] = sample.Color.Green;
					outputBytes[offsetIntoOutput + 2] = sample.Color.Red;
					// Progress comes from the byte offset written. Parallel samples arrive out of
					// order, so only a value above the highest one seen so far is reported.
					var percentComplete = (int)(offsetIntoOutput / (float)outputByteLength * 100);

					if (percentComplete > highestPercentageReached)
					{
						highestPercentageReached = percentComplete;
						worker.ReportProgress(percentComplete);
					}
				}
			});

			// Unlike Deskew, the DPI values here are rounded to two decimals.
			var dpiX = Math.Round(((intDotScale ) / (calibrationData.HorizontalCircleSpacing * sampleSize)), 2);
			var dpiY = Math.Round(((intDotScale ) / (calibrationData.VerticalCircleSpacing * sampleSize)), 2);

			var result = BitmapSource.Create(outputWidth, outputHeight,
											 // DPI of the image (inverse of the width of a pixel in inches)
											 dpiX, dpiY,
											 // Formatting options
											 PixelFormats.Bgr24, null,
											 // byte array of the image
											 outputBytes,
											 // Length of one pixel line, the stride length. Need to use this due to
											 // DWORD padding in .BMP data
											 outputStride);
			// A frozen bitmap can be read from threads other than the worker that created it, such
			// as the UI thread.
			result.Freeze();
			return result;
		}

		static ByteColor SampleBgrColor(byte[] bitmap, int stride, int bytesPerPixel, Point2d point)
		{
			// The point is checked against both image edges, so only pixels inside the source are read.
			var offsetOfCurrentLine = (int)point.Y * stride;
			if (point.Y >= 0 && point.X >= 0 && point.X < stride / bytesPerPixel && offsetOfCurrentLine < bitmap.Length)
			{
				var offsetOnCurrentLine = point.X * bytesPerPixel;
				// This keeps whole pixels only. For X = 3.7 and 4 bytes per pixel, 14.8 becomes
				// floor(3.7) * 4 = 12, the start of pixel 3.
				offsetOnCurrentLine = Math.Floor(offsetOnCurrentLine / bytesPerPixel) * bytesPerPixel;
				var offsetIntoBitmap = ((int)offsetOnCurrentLine) + offsetOfCurrentLine;

				// The bytes are stored in memory as blue, green, red, so they are passed to
				// ByteColor from offset +2 down to +0.
				return new ByteColor(bitmap[offsetIntoBitmap + 2],
									 bitmap[offsetIntoBitmap + 1],
									 bitmap[offsetIntoBitmap + 0]);
			}
			// Points outside the image come back as this fixed colour instead of a pixel from the
			// source.
			return new ByteColor(255, 255, 0);
		}

		/// <summary>
		/// Reads the bytes in memory order, without the reversal SampleBgrColor makes. Only the
		/// line offset is checked against the buffer length.
		/// </summary>
		static ByteColor SampleRgbColor(byte[] bitmap, int stride, int bytesPerPixel, Point2d point)
		{
			var offsetOfCurrentLine = (int)point.Y * stride;
			if (offsetOfCurrentLine < bitmap.Length)
			{
				var offsetOnCurrentLine = point.X * bytesPerPixel;
				offsetOnCurrentLine = Math.Floor(offsetOnCurrentLine / bytesPerPixel) * bytesPerPixel;
				var offsetIntoBitmap = ((int)offsetOnCurrentLine) + offsetOfCurrentLine;

				return new ByteColor(bitmap[offsetIntoBitmap],
									 bitmap[offsetIntoBitmap + 1],
									 bitmap[offsetIntoBitmap + 2]);
			}
			return new ByteColor(255, 255, 0);
		}

		static System.Collections.Generic.IEnumerable<Point2d> GetPixelSpace(int width, int height, int sampleSize)
		{
			// Produces the grid positions 0 ≤ x < width and 0 ≤ y < height whose coordinates are
			// both multiples of sampleSize, row by row.
			return from y in Enumerable.Range(0, height)
				   from x in Enumerable.Range(0, width)
				   select new { y, x } into a
				   where a.y%sampleSize == 0
				   where a.x%sampleSize == 0
				   select a into a
				   select new Point2d(a.x, a.y);
		}

		public static double GetDotScale(CalibrationData calibrationData)
		{
			//Get a bunch of dots off the table
			var quads = GetCalibrationQuads(calibrationData);

			// With this comparer the kept quad is the one with the highest Squareness value.
			var orderedDots = quads.MaxBy((a, b) => a.Squareness - b.Squareness);

			// The spacing is averaged from the left, bottom, right and top edges of the chosen
			// quad. The Y differences assume bottom corners have larger Y than top corners.
			var bl = orderedDots.BottomLeft;

			//Get the distance between dots
			double topDistance = bl.Y - orderedDots.TopLeft.Y;
			double sideDistance = orderedDots.BottomRight.X - bl.X;
			double rightDistance = orderedDots.BottomRight.Y - orderedDots.TopRight.Y;
			double topTwo = orderedDots.TopRight.X - orderedDots.TopLeft.X;

			var distanceBetweenDots = (topDistance + sideDistance + rightDistance + topTwo) / 4.0;

			return distanceBetweenDots;
		}

		static System.Collections.Generic.IEnumerable<DotQuad> GetCalibrationQuads(CalibrationData calibrationData)
		{
			var xValues = calibrationData.GetCircleCenterHorizontalCoordinates();
			var yValues = calibrationData.GetCircleCenterVerticalCoordinates();
			// Circle centres are read as a row-major list with NumberOfCirclesX entries per row,
			// so index i + rowSize is the circle directly below i.
			var dotCount = xValues.Length - 1;
			var rowSize = calibrationData.NumberOfCirclesX;

			// The first test drops the last circle of each row. The second keeps i + rowSize + 1
			// within the list. Example: a 3x3 grid has dotCount 8, giving i = 0, 1, 3, 4 and four
			// quads.
			return Enumerable.Range(0, dotCount)
				.Where(i => (((i + 1) % rowSize) != 0) && (dotCount - i) > rowSize)
				.Select(i => new DotQuad(new Point2d(xValues[i], yValues[i]),
						  new Point2d(xValues[i + 1], yValues[i + 1]),
						  new Point2d(xValues[i + rowSize], yValues[i + rowSize]),
						  new Point2d(xValues[i + rowSize + 1], yValues[i + rowSize + 1])));
		}

		static T MaxBy<T>(this System.Collections.Generic.IEnumerable<T> es, Func<T, T, double> f)
		{
			// Folds over the sequence, keeping the accumulated item while f is positive, so on a
			// tie the later item wins. An empty sequence makes First throw
			// InvalidOperationException.
			return es.Skip(1).Aggregate(es.First(), (a, b) => f(a, b) > 0 ? a : b);
		}
	}
}
