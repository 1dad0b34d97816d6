/*
 * A stripe pattern with one offset, derived from the selvage and repeat width: Offset = selvage +
 * repeatWidth / 2. The value is cached in a non-serialized field, which is set in the constructor
 * and set again after deserialization. FromPsxmlValues works the other way, from width, offset and
 * repeat width back to a repeat count. Equality and hashing rest on the base class's width,
 * selvage and repeat count, since the offset follows from them.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting.Materials.Patterns
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    public class SingleStripeMaterialPattern : StripeMaterialPattern
    {
        /// <summary>
        /// Not a DataMember, so it is rebuilt from Selvage and RepeatWidth instead of being read.
        /// </summary>
        private double _offset;

        public SingleStripeMaterialPattern(double width, double selvage, int numberOfRepeats)
            : base(width, selvage, numberOfRepeats)
        {
            // Width 100, selvage 5 and 3 repeats give repeat width (100 - 10) / 3 = 30 and offset
            // 5 + 15 = 20.
            _offset = GetOffset(Selvage, RepeatWidth);
        }

        public SingleStripeMaterialPattern(StripeMaterialPattern pattern)
            : this(pattern.Width, pattern.Selvage, pattern.NumberOfRepeats)
        {
        }

        /// <summary>
        /// Width 100, offset 10 and repeat width 20 give round(80 / 20 + 1) = 5 repeats with
        /// selvage 0, so the new pattern has repeat width 20 and offset 10 again. The count is
        /// rounded to the nearest integer, and the base class raises anything below 1 to 1.
        /// </summary>
        public static SingleStripeMaterialPattern FromPsxmlValues(double width, double offset, double repeatWidth)
        {
            var numberOfRepeats = (int)Math.Round((width - 2.0 * offset) / repeatWidth + 1);
            return new SingleStripeMaterialPattern(width, 0.0, numberOfRepeats);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            _offset = GetOffset(Selvage, RepeatWidth);
        }


        public override double Offset
        {
            get
            {
                return _offset;
            }
        }
        public static double GetOffset(double selvage, double repeatWidth)
        {
            return selvage + repeatWidth / 2.0;
        }

        public override MaterialPattern Clone()
        {
            return new SingleStripeMaterialPattern(Width, Selvage, NumberOfRepeats);
        }

        /// <summary>
        /// Requires a SingleStripeMaterialPattern, then lets the base compare width and selvage
        /// within 0.01 and the repeat counts exactly.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj as SingleStripeMaterialPattern) is SingleStripeMaterialPattern { } &&
                base.Equals(obj);
        }

        public static bool operator ==(SingleStripeMaterialPattern pattern1, SingleStripeMaterialPattern pattern2)
        {
            if ((object)pattern1 == (object)pattern2) return true;
            if (pattern1 is null || pattern2 is null) return false;
            return pattern1.Equals(pattern2);
        }

        public static bool operator !=(SingleStripeMaterialPattern pattern1, SingleStripeMaterialPattern pattern2)
        {
            return !(pattern1 == pattern2);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Selvage and repeat count stay fixed, so the repeat width and offset scale: width 130,
        /// selvage 5 and 3 repeats give repeat width 40 and offset 25.
        /// </summary>
        public override MaterialPattern WithWidth(double width)
        {
            return new SingleStripeMaterialPattern(width, Selvage, NumberOfRepeats);
        }
    }
}
