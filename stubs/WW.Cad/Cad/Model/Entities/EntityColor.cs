// Stand-in for WW.Cad (no registry serves it): entity and layer colors as Quaneren.Conversion reads and
// sets them.
using WW.Cad.Util;

namespace WW.Cad.Model.Entities
{
    /// <summary>
    /// How a color is given.
    /// </summary>
    public enum ColorType
    {
        /// <summary>
        /// The color of the entity's layer (index 256).
        /// </summary>
        ByLayer,

        /// <summary>
        /// The color of the insert that places the entity's block (index 0).
        /// </summary>
        ByBlock,

        /// <summary>
        /// A true color (red, green, blue; group 420).
        /// </summary>
        ByColor,

        /// <summary>
        /// An AutoCAD color index, 1 to 255 (group 62).
        /// </summary>
        ByColorIndex
    }

    /// <summary>
    /// A color of an entity or a layer.
    /// </summary>
    public struct EntityColor
    {
        private readonly int _rgb;

        private EntityColor(ColorType colorType, short colorIndex, int rgb)
        {
            ColorType = colorType;
            ColorIndex = colorIndex;
            _rgb = rgb;
        }

        internal static readonly EntityColor ByLayer = new EntityColor(ColorType.ByLayer, 256, 0);
        internal static readonly EntityColor ByBlock = new EntityColor(ColorType.ByBlock, 0, 0);

        public ColorType ColorType { get; }

        /// <summary>
        /// The color index: 256 by layer, 0 by block, the index itself, or for a true color the index
        /// of the nearest palette color.
        /// </summary>
        public short ColorIndex { get; }

        /// <summary>
        /// The true color as 0xRRGGBB; for an indexed color its palette value.
        /// </summary>
        internal int Rgb
        {
            get { return ColorType == ColorType.ByColor ? _rgb : AciPalette.GetRgb(ColorIndex); }
        }

        internal static EntityColor FromIndex(short index)
        {
            if (index == 256)
            {
                return ByLayer;
            }

            if (index == 0)
            {
                return ByBlock;
            }

            return new EntityColor(ColorType.ByColorIndex, index, 0);
        }

        internal static EntityColor FromRgb(int rgb)
        {
            rgb &= 0xFFFFFF;
            return new EntityColor(ColorType.ByColor, AciPalette.GetNearestIndex(rgb), rgb);
        }

        public static bool operator ==(EntityColor a, EntityColor b)
        {
            return a.ColorType == b.ColorType && a.ColorIndex == b.ColorIndex && a._rgb == b._rgb;
        }

        public static bool operator !=(EntityColor a, EntityColor b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is EntityColor other && this == other;
        }

        public override int GetHashCode()
        {
            return ((int)ColorType * 397) ^ (ColorIndex * 31) ^ _rgb;
        }
    }

    /// <summary>
    /// Named true colors.
    /// </summary>
    public static class EntityColors
    {
        public static readonly EntityColor Red = EntityColor.FromRgb(0xFF0000);
        public static readonly EntityColor Yellow = EntityColor.FromRgb(0xFFFF00);
        public static readonly EntityColor Green = EntityColor.FromRgb(0x008000);
        public static readonly EntityColor Cyan = EntityColor.FromRgb(0x00FFFF);
        public static readonly EntityColor Purple = EntityColor.FromRgb(0x800080);
        public static readonly EntityColor Indigo = EntityColor.FromRgb(0x4B0082);
        public static readonly EntityColor Brown = EntityColor.FromRgb(0xA52A2A);
        public static readonly EntityColor LightGreen = EntityColor.FromRgb(0x90EE90);
        public static readonly EntityColor GreenYellow = EntityColor.FromRgb(0xADFF2F);
    }
}
