/*
 * A plaid pattern: horizontal stripes (HasHorizontalStripePattern is true) combined with a
 * vertical stripe offset and repeat width. A total width and two offset and repeat-width pairs are
 * stored. Both the constructor and OnDeserialized replace the width and the two repeat widths with
 * defaults (60 and 10) when they fall below 0.01; the offsets are kept as given. Copies and width
 * changes go back through the main constructor, and equality allows a 0.01 tolerance on every
 * value.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Nesting.Materials.Patterns
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    public class PlaidMaterialPattern : MaterialPattern, IVerticalStripeMaterialPattern
    {
        /// <summary>
        /// These Name values are the element names in saved data; changing one stops existing data
        /// from mapping to its field, while the C# field names can change freely.
        /// </summary>
        [DataMember(Name = "Width")]
        private PositiveDouble _width;
        
        [DataMember(Name = "HorizontalOffset")]
        private readonly double _horizontalOffset;

        [DataMember(Name = "HorizontalRepeatWidth")]
        private double _horizontalRepeatWidth;

        [DataMember(Name = "VerticalOffset")]
        private readonly double _verticalOffset;

        [DataMember(Name = "VerticalRepeatWidth")]
        private double _verticalRepeatWidth;


        public PlaidMaterialPattern(double width, double horizontalOffset, double horizontalRepeatWidth, double verticalOffset, double verticalRepeatWidth)
        {
            // Width 0, -5 or 0.005 becomes 60, while 0.02 is kept; the repeat widths below follow
            // the same rule with 10.
            _width = new PositiveDouble(width >= 0.01 ? width : 60.0);
            _horizontalOffset = horizontalOffset;
            _horizontalRepeatWidth = horizontalRepeatWidth >= 0.01 ? horizontalRepeatWidth : 10.0;
            _verticalOffset = verticalOffset;
            _verticalRepeatWidth = verticalRepeatWidth >= 0.01 ? verticalRepeatWidth : 10.0;
        }

        public PlaidMaterialPattern(PlaidMaterialPattern pattern)
            : this(pattern.Width, pattern.HorizontalOffset, pattern.HorizontalRepeatWidth, pattern.VerticalOffset, pattern.VerticalRepeatWidth)
        {
        }

        /// <summary>
        /// Data contract deserialization does not run the constructor, so the same fallbacks are
        /// applied here to values read from saved data.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            if (_width < 0.01)
            {
                _width = new PositiveDouble(60.0);
            }
            if (_horizontalRepeatWidth < 0.01)
            {
                _horizontalRepeatWidth = 10.0;
            }
            if (_verticalRepeatWidth < 0.01)
            {
                _verticalRepeatWidth = 10.0;
            }
        }


        public override PositiveDouble Width
        {
            get
            {
                return _width;
            }
        }
        public override bool HasHorizontalStripePattern
        {
            get { return true; }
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
        public double VerticalOffset
        {
            get
            {
                return _verticalOffset;
            }
        }
        public double VerticalRepeatWidth
        {
            get
            {
                return _verticalRepeatWidth;
            }
        }


        /// <summary>
        /// Clone goes through the copy constructor and so through the same default rules.
        /// </summary>
        public override MaterialPattern Clone()
        {
            return new PlaidMaterialPattern(this);
        }

        /// <summary>
        /// All five values must match within 0.01; for example, widths 60.000 and 60.009 compare
        /// equal, while 60.000 and 60.02 do not.
        /// </summary>
        public override bool Equals(object obj)
        {
            return
                (obj as PlaidMaterialPattern) is PlaidMaterialPattern { } pattern &&
                Math.Abs(Width - pattern.Width) <= 0.01 &&
                Math.Abs(HorizontalOffset - pattern.HorizontalOffset) <= 0.01 &&
                Math.Abs(HorizontalRepeatWidth - pattern.HorizontalRepeatWidth) <= 0.01 &&
                Math.Abs(VerticalOffset - pattern.VerticalOffset) <= 0.01 &&
                Math.Abs(VerticalRepeatWidth - pattern.VerticalRepeatWidth) <= 0.01;
        }

        public override int GetHashCode()
        {
            // Combines the exact hash of each of the five values with XOR.
            return Width.GetHashCode() ^
                   HorizontalOffset.GetHashCode() ^
                   HorizontalRepeatWidth.GetHashCode() ^
                   VerticalOffset.GetHashCode() ^
                   VerticalRepeatWidth.GetHashCode();
        }

        /// <summary>
        /// The same reference, including both null, gives true; exactly one null gives false.
        /// Anything else is decided by Equals.
        /// </summary>
        public static bool operator ==(PlaidMaterialPattern pattern1, PlaidMaterialPattern pattern2)
        {
            if ((object)pattern1 == (object)pattern2) return true;
            if (pattern1 is null || pattern2 is null) return false;
            return pattern1.Equals(pattern2);
        }

        public static bool operator !=(PlaidMaterialPattern pattern1, PlaidMaterialPattern pattern2)
        {
            return !(pattern1 == pattern2);
        }

        /// <summary>
        /// Keeps both offset and repeat-width pairs. A width below 0.01 becomes 60 through the
        /// constructor.
        /// </summary>
        public override MaterialPattern WithWidth(double width)
        {
            return new PlaidMaterialPattern(width, HorizontalOffset, HorizontalRepeatWidth, VerticalOffset, VerticalRepeatWidth);
        }
    }
}
