/*
 * Abstract base for patterns with horizontal stripes, described by a total width, a selvage on
 * each side and a repeat count. RepeatWidth is always derived from these three, never stored, and
 * subclasses supply Offset. The repeat count is kept at 1 or more, both when constructed and after
 * deserialization. Equality compares width and selvage within 0.01 and the repeat count exactly.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Nesting.Materials.Patterns
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    public abstract class StripeMaterialPattern : MaterialPattern
    {
        [DataMember(Name = "Width")]
        private readonly PositiveDouble _width;
        
        [DataMember(Name = "Selvage")]
        private readonly double _selvage;
        
        [DataMember(Name = "NumberOfRepeats")]
        private int _numberOfRepeats;


        protected StripeMaterialPattern(double width, double selvage, int numberOfRepeats)
        {
            _width = new  PositiveDouble(width);
            _selvage = selvage;
            // Counts of 0 or -3 become 1, which keeps RepeatWidth from dividing by zero.
            _numberOfRepeats = Math.Max(1, numberOfRepeats);
        }

        /// <summary>
        /// Deserialization skips the constructor, so the lower bound on the repeat count is applied
        /// again here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            _numberOfRepeats = Math.Max(1, _numberOfRepeats);
        }


        public abstract double Offset { get; }

        public override bool HasHorizontalStripePattern
        {
            get { return true; }
        }
        public override PositiveDouble Width
        {
            get
            {
                return _width;
            }
        }
        public double Selvage
        {
            get
            {
                return _selvage;
            }
        }
        public int NumberOfRepeats
        {
            get
            {
                return _numberOfRepeats;
            }
        }
        public double RepeatWidth
        {
            get
            {
                return GetRepeatWidth(Width, Selvage, NumberOfRepeats);
            }
        }
        /// <summary>
        /// Width 120, selvage 10 and 4 repeats give (120 - 20) / 4 = 25. A selvage more than half
        /// the width makes the result negative.
        /// </summary>
        public static double GetRepeatWidth(double width, double selvage, double numberOfRepeats)
        {
            return (width - 2.0 * selvage) / numberOfRepeats;
        }


        /// <summary>
        /// Any StripeMaterialPattern subtype passes the type test here, so subclasses add their own
        /// type check (SingleStripeMaterialPattern does). Widths 100 and 100.005 with equal selvage
        /// and count compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return
                (obj as StripeMaterialPattern) is StripeMaterialPattern { } pattern &&
                Math.Abs(Width - pattern.Width) <= 0.01 &&
                Math.Abs(Selvage - pattern.Selvage) <= 0.01 &&
                NumberOfRepeats == pattern.NumberOfRepeats;
        }

        public override int GetHashCode()
        {
            // Combines the exact hashes of width, selvage and repeat count with XOR.
            return Width.GetHashCode() ^
                   Selvage.GetHashCode() ^
                   NumberOfRepeats.GetHashCode();
        }
    }
}
