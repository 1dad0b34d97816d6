/*
 * Turns a text entity into printer image data. GetTextEntityPrinterTextInfo renders the text, a
 * barcode or both into a white 600-DPI 16-bit bitmap and crops it to its black pixels. It then
 * cuts the crop into horizontal bands of at most 300 rows and encodes each band column by column
 * as compressed hex nibble codes. The bands are stored in static dictionaries under the fresh
 * PrintingId of the returned info, where TryGetImageCodes finds them later, and a second cache
 * keyed by a hash of the inputs lets identical text reuse earlier bands. Reset empties all three
 * dictionaries, and the Test_ methods run the same crop and slice steps but return bitmaps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Plotting.Printing
{
    public static class PrintedTextUtilities
    {
        /// <summary>
        /// Bands taller than this many pixel rows are split; at 600 DPI that is half an inch.
        /// </summary>
        private const int MaxSlicePixelHeight = 300;
        public const float PointsPerInch = 72; // Points per inch

        /// <summary>
        /// One entry per PrintingId handed out; entries are removed only by Reset.
        /// </summary>
        private static readonly Dictionary<Guid, IReadOnlyList<ImageCodeData>> _sPrinterImageData =
            new Dictionary<Guid, IReadOnlyList<ImageCodeData>>();

        /// <summary>
        /// Info from the latest render for each input hash; its ImageWidth and ImageHeight are
        /// reused on a cache hit.
        /// </summary>
        private static readonly Dictionary<int, PrinterTextInformation> _sPrinterImageInfo =
            new Dictionary<int, PrinterTextInformation>();

        /// <summary>
        /// The full inputs behind each hash, compared on a hit so that two different texts whose
        /// hashes collide don't share image data.
        /// </summary>
        private static readonly Dictionary<int, Tuple<string, double, double, Font, Point2d, PrintLayout>> _sPrinterImageKeys =
            new Dictionary<int, Tuple<string, double, double, Font, Point2d, PrintLayout>>();

        /// <summary>
        /// Clears the caches. Ids that were handed out earlier can no longer be looked up
        /// afterwards.
        /// </summary>
        public static void Reset()
        {
            _sPrinterImageData.Clear();
            _sPrinterImageInfo.Clear();
            _sPrinterImageKeys.Clear();
        }

        /// <summary>
        /// Returns false for an id that was never handed out or was cleared by Reset.
        /// </summary>
        public static bool TryGetImageCodes(this Guid key, out IReadOnlyList<ImageCodeData> codes)
        {
            return _sPrinterImageData.TryGetValue(key, out codes);
        }

        public static PrinterTextInformation GetTextEntityPrinterTextInfo(this IDiscreteTextEntity entity)
        {
            var textHeight = entity.GetTextHeight();
            // Without a printed font, Arial is sized at 72 points per unit of text height, so a
            // height of 0.25 gives an 18-point font.
            var font = entity.PrintedFont ?? new Font("Arial", (float)(72 * textHeight));

            var imageHash = GetImageHash(entity, textHeight, font);

            // Tuple equality compares each of the six inputs with its own Equals, which is
            // stricter than matching hashes.
            var imageKey = new Tuple<string, double, double, Font, Point2d, PrintLayout>(entity.Text, entity.Rotation,
                textHeight, font, entity.PrintedScaleFactor, entity.PrintLayout);

            // Every call gets a new PrintingId, so even a cache hit registers a fresh id.
            var info = new PrinterTextInformation();
            // The cached image is reused only when the stored inputs match, not just the hash.
            if (_sPrinterImageInfo.TryGetValue(imageHash, out var cachedInfo) && imageKey.Equals(_sPrinterImageKeys[imageHash]))
            {
                info.ImageWidth = cachedInfo.ImageWidth;
                info.ImageHeight = cachedInfo.ImageHeight;

                // The new id maps to the same band list as the cached id, so the bitmap is not
                // rendered again.
                _sPrinterImageData.Add(info.PrintingId, _sPrinterImageData[cachedInfo.PrintingId]);
            }
            else
            {
                var imageCodes = GetPrinterData(entity.Text, entity.Rotation, textHeight, font, entity.PrintedScaleFactor,
                    entity.PrintLayout, out var xPixelLength, out var yPixelLength);

                // Cropped pixel counts become inches at 600 DPI, so 1200 pixels give 2.0.
                info.ImageWidth = xPixelLength / 600.0d;
                info.ImageHeight = yPixelLength / 600.0d;

                _sPrinterImageData.Add(info.PrintingId, imageCodes);
                // On a hash collision with other inputs, these assignments replace the earlier
                // entry, so the latest inputs own that hash.
                _sPrinterImageInfo[imageHash] = info;
                _sPrinterImageKeys[imageHash] = imageKey;
            }

            // Half sizes center the image on the entity's bounds.
            var xLength = info.ImageWidth / 2;
            var yLength = info.ImageHeight / 2;
            var center = entity.GetBounds().Center;

            var sX = center.X - xLength;
            // For example, a center Y of 5 and an image height of 1 give 5 + 0.5 - 0.5 + 0.11 =
            // 5.11.
            var sY = center.Y + yLength - 0.5 + 0.11; // subtract height of print head and add nozzle offset from center
            // The end point lies to the right of the start by the estimated length, not by the raw
            // image width.
            var estimatedTextLength = GetEstimatedTextLength(info.ImageWidth);

            info.StartPosition = new Point2d(sX, sY);
            info.EndPosition = info.StartPosition + new Point2d(estimatedTextLength, 0);

            return info;
        }

        /// <summary>
        /// Lays out a barcode on the left and text to its right, scales the combined box by
        /// scaleFactor and rotates it by rotation radians. It draws the result in black on a white
        /// 600-DPI bitmap just big enough for the rotated box. Layout Text draws only the string,
        /// and Barcode draws only the barcode.
        /// </summary>
        public static Bitmap GetBitmap(string text, double rotation, double height, Font font, Point2d scaleFactor, PrintLayout layout)
        {
            var isBarcode = layout == PrintLayout.Barcode || layout == PrintLayout.TextAndBarcode;
            var isText = layout == PrintLayout.Text || layout == PrintLayout.TextAndBarcode;
            var textSize = SizeF.Empty;
            if (isText)
            {
                // The string is measured on a 1x1 bitmap at the output's 600 DPI, so the size
                // comes back in the same pixels the final bitmap uses.
                using (var textDummy = new Bitmap(1, 1))
                {
                    textDummy.SetResolution(600, 600);
                    using (var graphic = Graphics.FromImage(textDummy))
                    {
                        textSize = graphic.MeasureString(text, font);
                    }
                }
            }

            var barcodeSize = SizeF.Empty;
            Bitmap barcode = null;
            if (isBarcode)
            {
                barcode = BarcodeImageUtility.GenerateQrCodeBitmapForPrinting(text, height);
                // The barcode's own pixel size is used as is, with no scaling at this point.
                barcodeSize = new SizeF(barcode.Width, barcode.Height);
            }

            // Add a gap between text and barcode
            var gap = 0f;
            if (layout == PrintLayout.TextAndBarcode)
            {
                // 75 pixels is one eighth of an inch at 600 DPI.
                gap = 75;
            }

            // Widths add and the taller part sets the height: a 300 by 300 barcode, the 75 gap and
            // 500 by 120 text give 875 by 300 before scaling.
            var size = new SizeF(barcodeSize.Width + gap + textSize.Width, Math.Max(barcodeSize.Height, textSize.Height));
            size = new SizeF(size.Width * (float)scaleFactor.X, size.Height * (float)scaleFactor.Y);

            // The bitmap is sized from the rotated, scaled box, and the translation moves that box
            // into positive coordinates.
            GetBitmapSize(rotation, size, out var width, out var finalHeight, out var translateX, out var translateY);

            // IsBlack reads two bytes per pixel, so the pixel format must stay a 16-bit one.
            var bitmap = new Bitmap(width, finalHeight, PixelFormat.Format16bppRgb565); // 5 bits red, 6 bits green, 5 bits blue
            bitmap.SetResolution(600, 600);

            using (Graphics graphic = Graphics.FromImage(bitmap))
            {
                // Each call prepends by default, so drawn points are first scaled, then rotated
                // about the origin, then shifted by the translation that keeps them inside the
                // bitmap.
                var matrix = new System.Drawing.Drawing2D.Matrix();
                matrix.Translate(translateX, translateY);
                // Matrix.Rotate takes degrees, so the radian angle goes through ToDegrees.
                matrix.Rotate((float)CallabexMath.ToDegrees(rotation));
                matrix.Scale((float)scaleFactor.X, (float)scaleFactor.Y);

                // Later steps count only pure black pixels, so both the white background and any
                // grey antialiased edge read as empty.
                graphic.Clear(Color.White);
                graphic.MultiplyTransform(matrix);

                if (isBarcode)
                {
                    graphic.DrawImage(barcode, 0, 0);
                }

                if (isText)
                {
                    var offsetX = isBarcode ? barcodeSize.Width : 0;
                    // When a barcode is present, the text is raised by 4.7 percent of its measured
                    // height.
                    var offsetY = isBarcode ? -textSize.Height * 0.047f : 0;
                    graphic.DrawString(text, font, Brushes.Black, offsetX, offsetY);
                }
            }

            return bitmap;
        }

        /// <summary>
        /// XOR keeps equal inputs on equal hashes, but different inputs can collide, which is why
        /// the key tuple is also checked.
        /// </summary>
        private static int GetImageHash(IDiscreteTextEntity entity, double height, Font font)
        {
            return entity.Text.GetHashCode() ^
                   entity.Rotation.GetHashCode() ^
                   height.GetHashCode() ^
                   font.GetHashCode()^
                   entity.PrintedScaleFactor.GetHashCode() ^ 
                   entity.PrintLayout.GetHashCode();
        }

        /// <summary>
        /// Estimates the length of the printed text from the width of the cropped image.
        /// </summary>
        /// <param name="imageWidthInches">The width of the cropped image in inches.</param>
        private static double GetEstimatedTextLength(double imageWidthInches)
        {
            // Idea was to get as tight of a bounding box as possible. A metric is chosen from
            // the width of the generated text, then the width of the print head and the metric
            // are added to that width.
            double metric;
            // For example, a 7.3-inch image falls in the under-10 band and gives 7.3 + 0.18 +
            // 0.625 = 8.105 inches.
            if (imageWidthInches < 5)
            {
                metric = .50;
            } else if (imageWidthInches < 10)
            {
                metric = .625;
            } else if (imageWidthInches < 15)
            {
                metric = .825;
            } else if (imageWidthInches < 20)
            {
                metric = 1.0;
            } else if (imageWidthInches < 25)
            {
                metric = 1.25;
            } else if (imageWidthInches < 30)
            {
                metric = 1.5;
            } else if (imageWidthInches < 35)
            {
                metric = 2.0;
            } else
            {
                metric = 2.5;
            }

            return imageWidthInches + 0.18 + metric;
        }

        /// <summary>
        /// Computes the whole-pixel bounding box of a size.Width by size.Height rectangle after
        /// rotation, and the translation that shifts the rotated rectangle so its box starts at (0,
        /// 0). Each quadrant branch reduces the angle to the range 0 to π/2 and swaps which of sine
        /// and cosine pairs with each side.
        /// </summary>
        private static void GetBitmapSize(double rotation, SizeF size, out int width, out int height, out float translateX, out float translateY)
        {
            rotation = rotation.ConstrainAngle(true);

            // Take 100 by 50 at π/6: the width is ceil(50·0.5 + 100·0.866) = 112, the height is
            // ceil(50·0.866 + 100·0.5) = 94, and translateX is 25. At 0 the box is simply 100 by
            // 50 with no shift.
            if (rotation >= 0 && rotation <= Math.PI / 2)
            {
                var adjHypotenuse = Math.Cos(rotation);
                var oppHypotenuse = Math.Sin(rotation);
                var oppAdjH = (size.Height) * adjHypotenuse;
                var oppOppH = (size.Height) * oppHypotenuse;
                var oppAdjW = (size.Width) * adjHypotenuse;
                var oppOppW = (size.Width) * oppHypotenuse;
                width = (int)Math.Ceiling(oppOppH + oppAdjW);
                height = (int)Math.Ceiling(oppAdjH + oppOppW);
                translateX = (float)oppOppH;
                translateY = 0;
            }
            else if (rotation > Math.PI / 2 && rotation <= Math.PI)
            {
                // At exactly π the reduced angle is π/2, giving a box of the original width and
                // height shifted by that full width and height, because the content then lies left
                // of and above the origin.
                rotation -= Math.PI / 2;
                var adjHypotenuse = Math.Cos(rotation);
                var oppHypotenuse = Math.Sin(rotation);
                var oppAdjH = (size.Height) * oppHypotenuse;
                var oppOppH = (size.Height) * adjHypotenuse;
                var oppAdjW = (size.Width) * oppHypotenuse;
                var oppOppW = (size.Width) * adjHypotenuse;
                width = (int)Math.Ceiling(oppOppH + oppAdjW);
                height = (int)Math.Ceiling(oppAdjH + oppOppW);
                translateX = width;
                translateY = (float)oppAdjH;
            }
            else if (rotation > Math.PI && rotation < Math.PI * 3 / 2)
            {
                rotation -= Math.PI;
                var adjHypotenuse = Math.Cos(rotation);
                var oppHypotenuse = Math.Sin(rotation);
                var oppAdjH = (size.Height) * adjHypotenuse;
                var oppOppH = (size.Height) * oppHypotenuse;
                var oppAdjW = (size.Width) * adjHypotenuse;
                var oppOppW = (size.Width) * oppHypotenuse;
                width = (int)Math.Ceiling(oppOppH + oppAdjW);
                height = (int)Math.Ceiling(oppAdjH + oppOppW);
                translateX = (float)oppAdjW;
                translateY = height;
            }
            else
            {
                // Reached by exactly 3π/2 and by any angle the first three branches don't match;
                // only Y is shifted here.
                rotation -= Math.PI * 3 / 2;
                var adjHypotenuse = Math.Cos(rotation);
                var oppHypotenuse = Math.Sin(rotation);
                var oppAdjH = (size.Height) * oppHypotenuse;
                var oppOppH = (size.Height) * adjHypotenuse;
                var oppAdjW = (size.Width) * oppHypotenuse;
                var oppOppW = (size.Width) * adjHypotenuse;
                width = (int)Math.Ceiling(oppOppH + oppAdjW);
                height = (int)Math.Ceiling(oppAdjH + oppOppW);
                translateX = 0;
                translateY = (float)oppOppW;
            }
        }

        /// <summary>
        /// Renders with the printer's rotation sign, crops to black pixels and returns one
        /// ImageCodeData per band, with the crop's pixel size in pixelWidth and pixelHeight.
        /// </summary>
        private static IReadOnlyList<ImageCodeData> GetPrinterData(string text, double rotation, double height, Font font, Point2d scaleFactor, PrintLayout layout, out int pixelWidth, out int pixelHeight)
        {
            var imageCodes = new List<ImageCodeData>();

            // Flip rotation direction for the printer.
            rotation = -rotation;

            using (var bitmap = GetBitmap(text, rotation, height, font, scaleFactor, layout))
            {
                GetBuffer(bitmap, out var buffer, out var data, out var bytesPerPixel);
                FindCropCorners(buffer, data, bytesPerPixel, out var xStart, out var yStart, out var xEnd, out var yEnd);

                // Crop bounds are half-open, so end minus start is the pixel count: a crop from 10
                // to 110 is 100 wide.
                pixelWidth = xEnd - xStart;
                pixelHeight = yEnd - yStart;

                // Slice up string if height is too big
                if (pixelHeight > MaxSlicePixelHeight)
                {
                    // For example, a crop 700 rows tall yields bands 0-300, 300-600 and 600-700,
                    // with heights 300, 300 and 100.
                    var localMin = 0;
                    var localMax = MaxSlicePixelHeight;

                    while (localMin < pixelHeight)
                    {
                        int globalMin = yStart + localMin;
                        int globalMax = yStart + localMax;
                        var code = GetImageCode(buffer, data, bytesPerPixel, xStart, globalMin, xEnd, globalMax);
                        imageCodes.Add(new ImageCodeData(pixelWidth, globalMax - globalMin, code));

                        // Slices start at the previous exclusive max, so no row between bands is
                        // skipped.
                        localMin = localMax;
                        localMax = Math.Min(localMin + MaxSlicePixelHeight, pixelHeight);
                    }
                }
                else
                {
                    // A crop of at most 300 rows is encoded as a single band.
                    var code = GetImageCode(buffer, data, bytesPerPixel, xStart, yStart, xEnd, yEnd);
                    imageCodes.Add(new ImageCodeData(pixelWidth, pixelHeight, code));
                }
            }

            return imageCodes;
        }

        /// <summary>
        /// Copies the locked pixel rows, stride padding included, into a managed array. Row y
        /// starts at y * Stride, and pixel x starts at x * bytesPerPixel within it; for 16-bit
        /// bitmaps bytesPerPixel is 2. UnlockBits is left to the caller, using the returned data.
        /// </summary>
        public static void GetBuffer(Bitmap bitmap, out byte[] buffer, out BitmapData data, out int bytesPerPixel)
        {
            data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            bytesPerPixel = Image.GetPixelFormatSize(bitmap.PixelFormat) / 8;
            buffer = new byte[data.Stride * bitmap.Height];
            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Returns half-open bounds of the black pixels. The order matters: each search starts from
        /// the bounds found before it, so later scans skip areas already known to be empty. If
        /// there is no black pixel at all, the result is the whole bitmap: 0, 0, Width, Height.
        /// </summary>
        private static void FindCropCorners(byte[] buffer, BitmapData data, int bytesPerPixel, out int minBlackX, out int minBlackY, out int maxBlackX, out int maxBlackY)
        {
            minBlackX = FindMinX(buffer, data, bytesPerPixel);
            minBlackY = FindMinY(buffer, data, bytesPerPixel, minBlackX);
            maxBlackX = FindMaxX(buffer, data, bytesPerPixel, minBlackX, minBlackY);
            maxBlackY = FindMaxY(buffer, data, bytesPerPixel, minBlackX, minBlackY, maxBlackX);
        }

        /// <summary>
        /// Scans column by column, top to bottom, and returns the first column that holds black.
        /// </summary>
        private static int FindMinX(byte[] buffer, BitmapData data, int bytesPerPixel)
        {
            for (var x = 0; x < data.Width; x++)
            {
                var currentColumn = x * bytesPerPixel;
                for (var y = 0; y < data.Height; y++)
                {
                    var currentLine = y * data.Stride;
                    if (IsBlack(buffer, currentLine, currentColumn))
                    {
                        return x;
                    }
                }
            }

            return 0;
        }

        private static int FindMinY(byte[] buffer, BitmapData data, int bytesPerPixel, int minX)
        {
            for (var y = 0; y < data.Height; y++)
            {
                var currentLine = y * data.Stride;
                // Columns left of minX were already found empty, so the scan starts there.
                for (var x = minX; x < data.Width; x++)
                {
                    var currentColumn = x * bytesPerPixel;
                    if (IsBlack(buffer, currentLine, currentColumn))
                    {
                        return y;
                    }
                }
            }

            return 0;
        }

        private static int FindMaxX(byte[] buffer, BitmapData data, int bytesPerPixel, int minX, int minY)
        {
            for (var x = data.Width - 1; x >= minX; x--)
            {
                var currentColumn = x * bytesPerPixel;
                for (var y = data.Height - 1; y >= minY; y--)
                {
                    var currentLine = y * data.Stride;
                    if (IsBlack(buffer, currentLine, currentColumn))
                    {
                        // One past the last black column, which makes the bound exclusive.
                        return x + 1;
                    }
                }
            }

            return data.Width;
        }

        private static int FindMaxY(byte[] buffer, BitmapData data, int bytesPerPixel, int minX, int minY, int maxX)
        {
            for (var y = data.Height - 1; y >= minY; y--)
            {
                var currentLine = y * data.Stride;
                // Only columns inside the X range found earlier are checked.
                for (var x = maxX - 1; x >= minX; x--)
                {
                    var currentColumn = x * bytesPerPixel;
                    if (IsBlack(buffer, currentLine, currentColumn))
                    {
                        return y + 1;
                    }
                }
            }

            return data.Height;
        }

        /// <summary>
        /// Encodes the region [minX, maxX) by [minY, maxY) one column at a time, top to bottom.
        /// Each group of four rows becomes a nibble whose top row is the high bit, and GetCodes
        /// compresses runs of equal nibbles. Columns are separated by commas, so N columns give N -
        /// 1 commas and a blank column is an empty entry.
        /// </summary>
        public static string GetImageCode(byte[] buffer, BitmapData data, int bytesPerPixel, int minX, int minY, int maxX, int maxY)
        {
            var builder = new StringBuilder();
            for (var x = minX; x < maxX; x++)
            {
                var currentColumn = x * bytesPerPixel;
                var segments = new List<byte>(maxY / 4 + 1);
                var blackFound = false;
                for (var y = minY; y < maxY; y += 4)
                {
                    var highBit = GetByte(buffer, y * data.Stride, currentColumn);

                    byte midHighBit = 0;
                    byte midLowBit = 0;
                    byte lowBit = 0;

                    // A last group shorter than four rows is padded with zeros: in a 6-row band
                    // the second group reads two rows and leaves the low two bits at 0.
                    if (y + 3 < maxY)
                    {
                        midHighBit = GetByte(buffer, (y + 1) * data.Stride, currentColumn);
                        midLowBit = GetByte(buffer, (y + 2) * data.Stride, currentColumn);
                        lowBit = GetByte(buffer, (y + 3) * data.Stride, currentColumn);
                    }
                    else if (y + 2 < maxY)
                    {
                        midHighBit = GetByte(buffer, (y + 1) * data.Stride, currentColumn);
                        midLowBit = GetByte(buffer, (y + 2) * data.Stride, currentColumn);
                    }
                    else if (y + 1 < maxY)
                    {
                        midHighBit = GetByte(buffer, (y + 1) * data.Stride, currentColumn);
                    }

                    // For example, rows black, white, black, black give 1011, which is 11 and
                    // prints as B.
                    var swatch = (byte)((highBit << 3) | (midHighBit << 2) | (midLowBit << 1) | lowBit);
                    segments.Add(swatch);

                    if (swatch != 0)
                    {
                        blackFound = true;
                    }
                }

                // A column with no black emits nothing, leaving only its comma.
                if (blackFound)
                {
                    // Flatten list
                    for (int i = 0; i < segments.Count; i++)
                    {
                        var currentValue = segments[i];
                        // Counts how many following nibbles equal the current one; i then jumps to
                        // the last nibble of that run.
                        var nextValue = i + 1;
                        var count = 0;

                        while (nextValue < segments.Count && segments[nextValue] == currentValue)
                        {
                            count++;
                            nextValue++;
                        }

                        i = nextValue - 1;

                        // A run of zeros that reaches the bottom of the column is dropped, since
                        // nothing follows it.
                        if (currentValue == 0 && i == segments.Count - 1)
                        {
                            break;
                        }

                        foreach (var c in GetCodes(currentValue, count))
                        {
                            builder.Append(c);
                        }
                    }
                }

                if (x < maxX - 1)
                {
                    builder.Append(',');
                } 
            }

            return builder.ToString();
        }

        /// <summary>
        /// Statically define a set of codes which can be appended onto a printer string to achieve compression
        /// in representation. This gives the code meaning based on a nibble which represents an array of size 4. The nibble is 
        /// basically a mask for the values. The number of further repetitions of the nibble is given by <paramref name="repeats"/>.
        /// </summary>
        private static IEnumerable<char> GetCodes(byte nibble, int repeats)
        {
            var code = ToHex(nibble);

            if (repeats == 0) // [0][0][0][0]
            {
                yield return code;
            }
            else if (repeats == 1) // [0][0][0][0]x2
            {
                yield return code;
                yield return code;
            }
            else
            {
                // For example, 30 repeats yield the nibble, Z for 21 repeats, the nibble again and
                // then M for the last 8, which stands for 1 + 21 + 1 + 8 = 31 copies.
                yield return code; // [0][0][0][0]
                var counter = repeats;

                while (counter > 0)
                {
                    var amount = Math.Min(counter, 21);  // [G-Z] encodes a run of 2 to 21 repeats
                    if (amount == 1)
                    {
                        // A single leftover repeat is written as the nibble itself, because the
                        // letters start at 2.
                        yield return code;
                    }
                    else
                    {
                        // 'G' + (amount - 2) maps 2 to G and 21 to Z, so the letters never overlap
                        // the hex digits 0-9 and A-F.
                        yield return (char)((int)'G' + (amount - 2));
                    }
                    counter -= 21;

                    // After a full 21-run, one more repeat is spent on a plain nibble before the
                    // next letter; with exactly one repeat left, the next loop pass writes it
                    // instead, so 22 repeats give nibble, Z, nibble.
                    if (counter > 1) // [0][0][0][0]
                    {
                        yield return code;
                        counter--;
                    }
                }
            }
        }

        private static char ToHex(byte nibble)
        {
            // Maps 0-9 to '0'-'9' and 10-15 to 'A'-'F'; any larger value throws.
            if (nibble < 10)
            {
                // 48 == '0'
                return (char)(48 + nibble);
            }

            if (nibble < 16)
            {
                // 65 == 'A'
                return (char)(65 + nibble - 10);
            }

            throw new ArgumentOutOfRangeException(nameof(nibble), $"The value {nibble} is not in the range 0-16.");
        }

        private static byte GetByte(byte[] buffer, int currentLine, int currentColumn)
        {
            // Returns the pixel as a single bit so it can be packed into a nibble.
            if (IsBlack(buffer, currentLine, currentColumn))
            {
                return 1;
            }

            return 0;
        }

        // This checks an individual pixel to see if it is black.
        // Due to the formatting of the bitmap, a 565_Bgr color (5 bits Blue, 6 bits Green, 5 bits Red)
        // two different bytes are contained which represent the color of one pixel.
        // Index 0 contains the first 8 bits (5 blue, 3 green)
        // Index 1 contains the final 3 green bits, then the 5 red bits.
        private static bool IsBlack(byte[] buffer, int currentLine, int currentColumn)
        {
            // The channel masks together cover all 16 bits of the two bytes, so a pixel counts as
            // black exactly when both bytes are zero; which channel each mask names does not
            // change the result. This needs two bytes per pixel.
            var firstByte = buffer[currentLine + currentColumn];
            var secondByte = buffer[currentLine + currentColumn + 1];

            var blue = (secondByte >> 3) & 31u;
            var red = firstByte & 31u;
            var tempGreen = firstByte >> 5;
            var green = ((secondByte & 7u) << 3 | tempGreen) & 63u;

            return blue == 0 && green == 0 && red == 0;
        }

        public static Bitmap Test_CropBitmap(Bitmap bitmap)
        {
            GetBuffer(bitmap, out var buffer, out var data, out var bytesPerPixel);

            FindCropCorners(buffer, data, bytesPerPixel, out var minBlackX, out var minBlackY, out var maxBlackX, out var maxBlackY);
            var width = maxBlackX - minBlackX;
            var height = maxBlackY - minBlackY;

            // The bits locked by GetBuffer are released before Clone reads the bitmap, and a new
            // cropped bitmap is returned.
            bitmap.UnlockBits(data);
            return bitmap.Clone(new Rectangle(minBlackX, minBlackY, width, height), bitmap.PixelFormat);
        }

        /// <summary>
        /// Crops like Test_CropBitmap and then cuts the crop into bands of at most 300 rows, the
        /// same split that GetPrinterData encodes, returning each band as its own bitmap.
        /// </summary>
        public static IReadOnlyCollection<Bitmap> Test_SliceBitmap(Bitmap bitmap)
        {
            GetBuffer(bitmap, out var buffer, out var data, out var bytesPerPixel);

            FindCropCorners(buffer, data, bytesPerPixel, out var minBlackX, out var minBlackY, out var maxBlackX, out var maxBlackY);

            // Align to original pixel coordinates
            var maxX = maxBlackX - minBlackX;
            var maxY = maxBlackY - minBlackY;

            bitmap.UnlockBits(data);

            var bitmaps = new List<Bitmap>();
            if (maxY > MaxSlicePixelHeight)
            {
                var localMin = 0;
                var localMax = MaxSlicePixelHeight;

                while (localMin < maxY)
                {
                    int globalMin = minBlackY + localMin;
                    // Band rectangles are offset by the crop's top-left corner in the original
                    // bitmap.
                    bitmaps.Add(bitmap.Clone(new Rectangle(minBlackX, globalMin, maxX, localMax - localMin), bitmap.PixelFormat));

                    localMin = localMax;
                    localMax = Math.Min(localMin + MaxSlicePixelHeight, maxY);
                }
            }
            else
            {
                bitmaps.Add(bitmap.Clone(new Rectangle(minBlackX, minBlackY, maxX, maxY), bitmap.PixelFormat));
            }

            return bitmaps;
        }
    }
}
