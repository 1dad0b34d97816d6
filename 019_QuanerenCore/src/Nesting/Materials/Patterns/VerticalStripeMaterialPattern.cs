/*
 * A vertical-stripe pattern: a total width plus a horizontal offset and repeat width for the
 * stripes, with HasHorizontalStripePattern false. The constructor stores its values as given. Only
 * OnDeserialized replaces a width or repeat width below 0.01 with 60 or 10, so copies, Clone and
 * WithWidth keep small values unchanged. Equality allows a 0.01 tolerance on all three values, and
 * the == and != operators route through Equals after their reference and null checks.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Nesting.Materials.Patterns
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    public class VerticalStripeMaterialPattern : MaterialPattern, IVerticalStripeMaterialPattern
    {
        /// <summary>
        /// The serialized names differ from the field names ("Offset" and "RepeatWidth" for the
        /// horizontal pair); changing those strings changes which saved elements are read.
        /// </summary>
        [DataMember(Name = "Width")]
        private PositiveDouble _width;

        [DataMember(Name = "Offset")]
        private readonly double _horizontalOffset;

        [DataMember(Name = "RepeatWidth")]
        private double _horizontalRepeatWidth;


        /// <summary>
        /// No fallback here: a repeat width of 0 passed in stays 0.
        /// </summary>
        public VerticalStripeMaterialPattern(double width, double horizontalOffset, double horizontalRepeatWidth)
        {
            _width = new  PositiveDouble(width);
            _horizontalOffset = horizontalOffset;
            _horizontalRepeatWidth = horizontalRepeatWidth;
        }

        public VerticalStripeMaterialPattern(VerticalStripeMaterialPattern pattern) : this(pattern.Width, pattern.HorizontalOffset, pattern.HorizontalRepeatWidth)
        {
        }

        /// <summary>
        /// Saved data with width 0.005 and repeat width 0 is read back as width 60 and repeat width
        /// 10, while the offset is kept as read.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            if (_width < 0.01)
            {
                _width = new  PositiveDouble(60.0);
            }
            if (_horizontalRepeatWidth < 0.01)
            {
                _horizontalRepeatWidth = 10.0;
            }
        }

        public override bool HasHorizontalStripePattern
        {
            get { return false; }
        }
        public override PositiveDouble Width
        {
            get
            {
                return _width;
            }
        }
        public double HorizontalOffset
        {
            get
            {
                return _horizontalOffset;
            }
        }
        public double HorizontalRepeatWidth
        {
            get
            {
                return _horizontalRepeatWidth;
            }
        }


        public override MaterialPattern Clone()
        {
            return new VerticalStripeMaterialPattern(Width, HorizontalOffset, HorizontalRepeatWidth);
        }

        /// <summary>
        /// All three values must match within 0.01; for example, offsets 2.00 and 2.008 with equal
        /// width and repeat width compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return
                (obj as VerticalStripeMaterialPattern) is VerticalStripeMaterialPattern { } pattern &&
                Math.Abs(Width - pattern.Width) <= 0.01 &&
                Math.Abs(HorizontalOffset - pattern.HorizontalOffset) <= 0.01 &&
                Math.Abs(HorizontalRepeatWidth - pattern.HorizontalRepeatWidth) <= 0.01;
        }

        public override int GetHashCode()
        {
            // Combines the exact hashes of the three values with XOR.
            return Width.GetHashCode() ^
                   HorizontalOffset.GetHashCode() ^
                   HorizontalRepeatWidth.GetHashCode();
        }

        /// <summary>
        /// The same reference, including both null, gives true; exactly one null gives false.
        /// Anything else is decided by Equals.
        /// </summary>
        public static bool operator ==(VerticalStripeMaterialPattern pattern1, VerticalStripeMaterialPattern pattern2)
        {
            if ((object)pattern1 == (object)pattern2) return true;
            if (pattern1 is null || pattern2 is null) return false;
            return pattern1.Equals(pattern2);
        }

        public static bool operator !=(VerticalStripeMaterialPattern pattern1, VerticalStripeMaterialPattern pattern2)
        {
            return !(pattern1 == pattern2);
        }

        /// <summary>
        /// Keeps the offset and repeat width and replaces only the width, passing it through
        /// unchanged.
        /// </summary>
        public override MaterialPattern WithWidth(double width)
        {
            return new VerticalStripeMaterialPattern(width, HorizontalOffset, HorizontalRepeatWidth);
        }
    }
}
