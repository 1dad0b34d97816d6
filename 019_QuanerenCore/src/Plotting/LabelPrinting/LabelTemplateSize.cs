/*
 * Holds a label template's width and height as an immutable pair with defaults of 4 and 2, plus
 * version-1 serialization descriptors for both. Two sizes are equal when both dimensions match.
 * Equals, == and != all route through the same field comparison, and GetHashCode combines the two
 * values.
 */
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting.LabelPrinting
{
    public class LabelTemplateSize
    {
        public static readonly int WidthDefault = 4;

        public static readonly AtomicElement<int> WidthElement = new AtomicElement<int>("_width", WidthDefault,
            new AtomicVersion<int>(1,
                LabelTemplateSizeXml.Constants.V0001.Width,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs));

        public static readonly int HeightDefault = 2;

        public static readonly AtomicElement<int> HeightElement = new AtomicElement<int>("_height", HeightDefault,
            new AtomicVersion<int>(1,
                LabelTemplateSizeXml.Constants.V0001.Height,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// These initializers give the parameterless constructor its 4 by 2 size; the other
        /// constructor replaces both values.
        /// </summary>
        private readonly int _width = WidthDefault;
        private readonly int _height = HeightDefault;


        public LabelTemplateSize()
        {
            
        }

        public LabelTemplateSize(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public int Width => _width;

        public int Height => _height;

        public override bool Equals(object obj)
        {
            // Any object that isn't a LabelTemplateSize, null included, is unequal.
            if (obj is LabelTemplateSize templateSize)
            {
                return this == templateSize;
            }

            return false;
        }

        public static bool operator ==(LabelTemplateSize a, LabelTemplateSize b)
        {
            // The is-object test checks for null without calling this operator again, which a
            // comparison with == null would do.
            var aNull = !(a is object);
            var bNull = !(b is object);

            if (aNull && bNull)
            {
                return true;
            }

            // Exactly one null side means unequal; the case where both are null was handled above
            // as equal.
            if (aNull != bNull)
            {
                return false;
            }

            return a._width == b._width && a._height == b._height;
        }

        public static bool operator !=(LabelTemplateSize a, LabelTemplateSize b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            // Int32 hashes equal their values, so a 4 by 2 size hashes to 4 ^ 2 = 6, the same as 2
            // by 4; equal sizes still always share a hash.
            return _width.GetHashCode() ^ _height.GetHashCode();
        }
    }
}
