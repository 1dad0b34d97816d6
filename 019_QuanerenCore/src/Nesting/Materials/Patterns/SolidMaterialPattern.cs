/*
 * A plain pattern with only a width and no horizontal stripes. The width is stored as a
 * PositiveDouble and used for cloning, equality and hashing. Unlike the striped patterns, Equals
 * allows a difference of at most double.Epsilon, the smallest positive double, so widths must
 * match almost exactly. There is no deserialization hook and no default width.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Nesting.Materials.Patterns
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    public class SolidMaterialPattern : MaterialPattern
    {
        [DataMember(Name = "Width")]
        private readonly PositiveDouble _width;


        public SolidMaterialPattern(double width)
        {
            // The width is stored as given, with no 0.01 fallback.
            _width = new PositiveDouble(width);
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
            get
            {
                return false;
            }
        }


        public override MaterialPattern Clone()
        {
            return new SolidMaterialPattern(Width);
        }

        public override bool Equals(object obj)
        {
            // A tolerance of double.Epsilon means widths 60.0 and 60.001 compare unequal.
            return (obj as SolidMaterialPattern) is SolidMaterialPattern { } pattern &&
                Math.Abs(Width - pattern.Width) <= double.Epsilon;
        }

        /// <summary>
        /// The same reference, including both null, gives true; exactly one null gives false.
        /// Anything else is decided by Equals.
        /// </summary>
        public static bool operator ==(SolidMaterialPattern pattern1, SolidMaterialPattern pattern2)
        {
            if ((object)pattern1 == (object)pattern2) return true;
            if (pattern1 is null || pattern2 is null) return false;
            return pattern1.Equals(pattern2);
        }

        public static bool operator !=(SolidMaterialPattern pattern1, SolidMaterialPattern pattern2)
        {
            return !(pattern1 == pattern2);
        }

        public override int GetHashCode()
        {
            return Width.GetHashCode();
        }

        /// <summary>
        /// Builds a new pattern and leaves this one unchanged.
        /// </summary>
        public override MaterialPattern WithWidth(double width)
        {
            return new SolidMaterialPattern(width);
        }
    }
}
