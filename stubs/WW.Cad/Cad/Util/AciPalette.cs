// Stand-in for WW.Cad (no registry serves it): internal AutoCAD Color Index palette used to give true
// colors their nearest color index.
namespace WW.Cad.Util
{
    /// <summary>
    /// The 255 colors of the AutoCAD Color Index. 1 to 9 are the basic colors; 10 to 249 run through 24
    /// hues in steps of 15 degrees, each in five brightnesses, the even index saturated and the odd one
    /// pale; 250 to 255 are grays.
    /// </summary>
    internal static class AciPalette
    {
        private static readonly int[] Palette = Build();

        public static int GetRgb(int index)
        {
            return index >= 1 && index <= 255 ? Palette[index] : 0xFFFFFF;
        }

        /// <summary>
        /// The index from 1 to 255 nearest the color; the lowest index on a tie.
        /// </summary>
        public static short GetNearestIndex(int rgb)
        {
            int r = (rgb >> 16) & 0xFF, g = (rgb >> 8) & 0xFF, b = rgb & 0xFF;
            short best = 1;
            long bestDistance = long.MaxValue;
            for (short i = 1; i <= 255; i++)
            {
                int p = Palette[i];
                long dr = r - ((p >> 16) & 0xFF), dg = g - ((p >> 8) & 0xFF), db = b - (p & 0xFF);
                long distance = dr * dr + dg * dg + db * db;
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = i;
                }
            }

            return best;
        }

        private static int[] Build()
        {
            var palette = new int[256];
            int[] basic = { 0x000000, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x414141, 0x808080 };
            basic.CopyTo(palette, 0);
            int[] brightness = { 255, 189, 129, 104, 79 };
            for (int index = 10; index <= 249; index++)
            {
                double hue = (index / 10 - 1) * 15.0;
                int level = brightness[(index % 10) / 2];
                bool pale = index % 2 == 1;
                double low = pale ? level * 2.0 / 3.0 : 0.0;
                palette[index] = FromHue(hue, level, low);
            }

            int[] grays = { 51, 80, 105, 130, 190, 255 };
            for (int i = 0; i < grays.Length; i++)
            {
                palette[250 + i] = (grays[i] << 16) | (grays[i] << 8) | grays[i];
            }

            return palette;
        }

        /// <summary>
        /// A color of the hue whose strongest channel is <paramref name="high"/> and weakest <paramref name="low"/>.
        /// </summary>
        private static int FromHue(double hue, double high, double low)
        {
            double sector = hue / 60.0;
            int i = (int)System.Math.Floor(sector) % 6;
            double f = sector - System.Math.Floor(sector);
            double rising = low + (high - low) * f;
            double falling = high - (high - low) * f;
            double r, g, b;
            switch (i)
            {
                case 0: r = high; g = rising; b = low; break;
                case 1: r = falling; g = high; b = low; break;
                case 2: r = low; g = high; b = rising; break;
                case 3: r = low; g = falling; b = high; break;
                case 4: r = rising; g = low; b = high; break;
                default: r = high; g = low; b = falling; break;
            }

            return ((int)r << 16) | ((int)g << 8) | (int)b;
        }
    }
}
