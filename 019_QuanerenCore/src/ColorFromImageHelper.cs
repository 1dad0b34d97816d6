using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Quaneren.Core
{
    public class ColorFavorability
    {
        public ColorFavorability(int frequency, HSLColor color)
        {
            Color = color;
            Frequency = frequency;
        }

        public HSLColor Color { get; }

        public double Favorability => GetColorFavorability();

        public int Frequency { get; set; }

        private static double GetLightnessFavorability(double lightness)
        {
            // Out-of-range values return -1, which makes the whole favorability negative, so such
            // a colour sorts last.
            if (lightness is < 0.0 or > 1.0)
            {
                return -1.0;
            }

            // This formula boosts darker colors
            if (lightness < 0.5)
            {
                // Peaks at 2 at both ends of the range and is 0 at a lightness of 0.5. For
                // example, 0.25 gives 0.5.
                return Math.Pow((lightness), 2.0) * 8.0;
            }

            // This formula boosts lighter colors
            return Math.Pow((lightness - 1.0), 2.0) * 8.0;
        }

        private static double GetSaturationFavorability(double saturation)
        {
            if (saturation is < 0.0 or > 1.0)
            {
                return -1.0;
            }

            // Gives log10(s) + 1: 1 at full saturation, 0 at 0.1. Below 0.1 the result would be
            // negative, so the linear fallback is used.
            var getSaturation = 1.0 * Math.Log10(saturation) + 1.00;

            if (getSaturation < 0.0)
            {
                return 1.0 * saturation;
            }

            return getSaturation;
        }

        private static double GetHueFavorability(double hue)
        {
            // Hues in this narrow band get half weight.
            if (hue < 0.12 && hue > 0.072)
            {
                return 0.5;
            }

            return 1.0;
        }

        private static double GetFrequencyFavorability(double frequency)
        {
            // Cube-root growth: 8 hits score 400 and 1000 hits score 2000, so very common colours
            // do not swamp everything else.
            return 200.0 * Math.Pow(frequency, 0.33333);
        }

        public double GetColorFavorability()
        {
            return GetFrequencyFavorability(Frequency) *
                GetLightnessFavorability(Color.Lightness) *
                    GetSaturationFavorability(Color.Saturation) *
                        GetHueFavorability(Color.Hue);
        }

        public static ColorFavorability None => new(0, HSLColor.Transparent); 
    }
    
    public static class ColorFromImageHelper
    {
        private const int MaxColorCount = 10;

        public static IReadOnlyList<ColorFavorability> GetColorsFromTexture(BitmapSource image)
        {
            return GetDominantColorHsl(GetBytesFromBitmapSource(image), image.PixelWidth, image.PixelHeight, image.Format.BitsPerPixel / 8);
        }
        
        public static HSLColor GetColorFromTexture(BitmapSource image)
        {
            // Returns null when no colour was found.
            return GetColorsFromTexture(image).FirstOrDefault()?.Color;
        }
        
        private static byte[] GetBytesFromBitmapSource(BitmapSource bitmapSource)
        {
            // The stride assumes there is no row padding; the sampler below is given the bytes
            // per pixel of the source format.
            var stride = bitmapSource.PixelWidth * (bitmapSource.Format.BitsPerPixel / 8);
            var byteArray = new byte[stride * bitmapSource.PixelHeight];
            bitmapSource.CopyPixels(byteArray, stride, 0);
            return byteArray;
        }
        
        // This is brute force, but very accurate. We need to brute force through the image in a grid pattern and count
        // the most frequent colors. However, often times the images will be very small - 256x256 or perhaps larger.
        // This means that we need to be able to downsample the image count in a way that is reasonably fast. 
        // Fortunately the ratio of rows we will read per cycle and the total number of read read rows is a constant.
        //
        // Now as to downsampling colors. We would normally all through all 8 bits of each for the color but that makes
        // image comparisons very difficult. Rather to view how similar one color set is to another we only use the
        // left 4 bits of each channel. This means 4096 unique colors per image, and works well for our needs.
        //
        
        private static List <ColorFavorability> GetDominantColorHsl(byte[] byteBuffer, int width, int height, int bytesPerPixel = 4)
        {
            var totalPixels = byteBuffer.Length / bytesPerPixel;
            if (totalPixels == 0)
            {
                throw new ArgumentException("The byte buffer is empty or not large enough for a single pixel.");
            }

            // We will brute force this, however this worst case analysis means that we may not cover the entire image.
            var totalRowsToAnalyze = Math.Min(20000, totalPixels);
            // Example: a 256x256 image has 65536 pixels, 65536 / 20000 = 3, so every third column
            // is sampled.
            var rowsToSkipPerIteration = totalPixels / totalRowsToAnalyze;

            // Correct so that we never get anything less than 1, normalized to 0..15.
            var shiftValue = (int)Math.Pow(2, 4);
            
            // We keep track of each color level:
            var favorabilityColors = new Dictionary<int, ColorFavorability>();
            
            // To avoid alignment of the cross hatching with any possible image defect, we start in a different spot
            // in each row. We will use middle as opposed to zero so we are not clipping the edges of the
            // shape being read.
            var samplesPerRow = totalRowsToAnalyze / width;
            // Example: for a 256-wide image, 20000 / 256 = 78 and 256 / 78 / 2 = 1. An image wider
            // than 20000 makes samplesPerRow zero and this line throws.
            var initialColumn = width / samplesPerRow / 2;
            
            // Here is where we will process all of the different pixels from that UI Element, this won't be all of the
            // pixels, the column step defines how many pixels to skip within each row.
            for (int row = 0; row < totalPixels; row += width)
            {
                for (var col = initialColumn; col < width; col += rowsToSkipPerIteration)
                {
                    // The bytes for each pixel
                    var setting = ((row + col) * bytesPerPixel);

                    // Setup Red, Green & Blue bytes from the source image
                    byte cBlue = byteBuffer[setting + 0];
                    byte cGreen = byteBuffer[setting + 1];
                    byte cRed = byteBuffer[setting + 2];

                    // This calculation shifts the RGB to 4 bits per channel. 
                    var value = (cRed / shiftValue) * (int)Math.Pow(shiftValue, 2) + (cGreen / shiftValue) * (int)Math.Pow(shiftValue, 1) + (cBlue / shiftValue);

                    // And then store each pixel color.
                    if (favorabilityColors.TryGetValue(value, out var favorability))
                    {
                        favorability.Frequency++;
                    }
                    else
                    {
                        // This color hasn't been recorded, so go ahead and add it for the first time.
                        favorabilityColors[value] = new ColorFavorability(1, HSLColor.FromArgb(255, cRed, cGreen, cBlue));
                    }
                }
            }

            // Now order the values by favorability, we'll then choose the top 10
            var sorted = favorabilityColors.Values.OrderByDescending(f => f.Favorability).ToList();
            
            // Pull out the top colors with different hue and saturation. We want distinct colors after all.
            var resultCount = Math.Min(MaxColorCount, sorted.Count);
            var results = new List<ColorFavorability>(resultCount);
            
            // Scans past similar colours, so fewer than ten may be returned when the remaining
            // colours are all alike.
            for (var i = 0; results.Count < resultCount && i < sorted.Count; i++)
            {
                var isSimilar = false;
                
                // Check against all already selected colors
                foreach (var result in results)
                {
                    if (Math.Abs(result.Color.Hue - sorted[i].Color.Hue) < 0.05 &&
                        Math.Abs(result.Color.Saturation - sorted[i].Color.Saturation) < 0.15 &&
                        Math.Abs(result.Color.Lightness - sorted[i].Color.Lightness) < 0.10)
                    {
                        isSimilar = true;
                        break;
                    }
                }
                
                // Only add if the color isn't redundant. 
                if (!isSimilar)
                {
                    results.Add(sorted[i]);
                }
            }
            
            return results;
        }
    }
}
