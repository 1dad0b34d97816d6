/*
 * Describes a striped material whose stripe edges sit at measured distances from the lower and
 * upper material edges, and derives two candidate stripe offsets from those distances, the
 * selvage, the width and the repeat count. The static CalculateOffsets does the arithmetic. The
 * constructor and OnDeserialized both call it, so Stripe1Offset and Stripe2Offset, which are not
 * serialized, follow the stored measurements. Offset picks one of the two by
 * StripeOffsetPreference. Clone and WithWidth build new patterns, which recompute the offsets.
 */
using System;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting.Materials.Patterns
{
    /// <summary>
    /// Used to create a pattern of alternating offsets as you reach the selvedge.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    [System.Runtime.Serialization.DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    public class AlternatingStripeMaterialPattern : StripeMaterialPattern
    {
        [System.Runtime.Serialization.DataMember(Name = "LowerEdgeToRepeat")]
        private readonly double _lowerEdgeToRepeat;

        [System.Runtime.Serialization.DataMember(Name = "UpperEdgeToRepeat")]
        private readonly double _upperEdgeToRepeat;

        [System.Runtime.Serialization.DataMember(Name = "StripeOffsetPreference")]
        private readonly StripeOffsetPreference _stripeOffsetPreference;

        /// <summary>
        /// The fields are set before CalculateOffsets runs because it reads them through the
        /// properties. Width, Selvage and NumberOfRepeats come from the base constructor.
        /// </summary>
        public AlternatingStripeMaterialPattern(double width, double selvage, int numberOfRepeats,
                                                double lowerEdgeToRepeat, double upperEdgeToRepeat,
                                                StripeOffsetPreference offsetPreference = StripeOffsetPreference.Stripe1)
            : base(width, selvage, numberOfRepeats)
        {
            _lowerEdgeToRepeat = lowerEdgeToRepeat;
            _upperEdgeToRepeat = upperEdgeToRepeat;
            this._stripeOffsetPreference = offsetPreference;
            this.CalculateOffsets();
        }

        /// <summary>
        /// This copy constructor takes the same route as the main constructor, so the offsets are
        /// recomputed rather than copied.
        /// </summary>
        public AlternatingStripeMaterialPattern(AlternatingStripeMaterialPattern pattern)
            : this(pattern.Width, pattern.Selvage, pattern.NumberOfRepeats, pattern.LowerEdgeToRepeat, pattern.UpperEdgeToRepeat, pattern.StripeOffsetPreference)
        {
        }

        /// <summary>
        /// Sets the Stripe1Offset and Stripe2Offset
        /// </summary>
        private void CalculateOffsets()
        {
            // The third result, the repeat length, is not kept.
            var offsets = CalculateOffsets(this.Width, this.Selvage, this.LowerEdgeToRepeat,
                                            this.UpperEdgeToRepeat, this.NumberOfRepeats);

            this.Stripe1Offset = offsets.stripe1Offset;
            this.Stripe2Offset = offsets.stripe2Offset;
        }

        /// <summary>
        /// Works in units of the repeat length l = (width - 2*selvage) / numberOfRepeats. e1 and e2
        /// are twice the gap between the selvage and each measured edge. l is split in the ratio
        /// e1:e2, and each offset sits halfway into its share, measured past the selvage. Example:
        /// width 100, selvage 5, near 10, far 20 and 3 repeats give e1 = 10, e2 = 30, l = 30, a
        /// multiplier of 0.75, shares of 7.5 and 22.5, and offsets of 8.75 and 23.75. Since e1 is
        /// not greater than e2, the result is (23.75, 8.75, 30).
        /// </summary>
        public static (double stripe1Offset, double stripe2Offset, double initialOffset) CalculateOffsets(double width,
                                                                      double selvage,
                                                                      double nearEdge,
                                                                      double farEdge,
                                                                      double numberOfRepeats)
        {
            var e1 = 2 * (nearEdge - selvage);
            var e2 = 2 * (farEdge - selvage);
            var l = (width - 2 * selvage) / numberOfRepeats;
            var numberOfRepeatsFromAToB = e1 + e2;
            var multiplierForOffsetAndRepeat = l / numberOfRepeatsFromAToB;

            // When both measured edges equal the selvage, e1 + e2 is 0 and the division gives
            // infinity for a positive l. The multiplier then falls back to 1, which makes both
            // shares 0 and both offsets equal to the selvage.
            if (double.IsInfinity(multiplierForOffsetAndRepeat))
            {
                multiplierForOffsetAndRepeat = 1.0;
            }

            var offset1TimesL = e1 * multiplierForOffsetAndRepeat;
            var offset2TimesL = e2 * multiplierForOffsetAndRepeat;

            var firstRowOffset1 = selvage + offset1TimesL / 2;
            var firstRowOffset2 = selvage + offset1TimesL + offset2TimesL / 2;

            // The offset from the larger share, or from e2 on a tie, is returned first as
            // stripe1Offset.
            if (e1 > e2)
            {
                // step size is dependent on which direction.
                return (firstRowOffset1, firstRowOffset2, l);
            }
            else
            {
                return (firstRowOffset2, firstRowOffset1, l);
            }
        }

        /// <summary>
        /// Occurs after the OnDeserialized event is raised.
        /// </summary>
        [OnDeserialized()]
        void OnDeserialized(StreamingContext c)
        {
            // The serializer does not run constructors, and the two offsets are not data members,
            // so they are rebuilt here from the deserialized fields.
            this.CalculateOffsets();
        }
        
        /// <summary>
        /// Gets the measured distance from the lower edge of the material to the edge of the pattern.
        /// </summary>
        public double LowerEdgeToRepeat
        {
            get { return _lowerEdgeToRepeat; }
        }

        /// <summary>
        /// Gets the measured distance from the upper edge of the material to the edge of the pattern.
        /// </summary>
        public double UpperEdgeToRepeat
        {
            get { return _upperEdgeToRepeat; }
        }

        /// <summary>
        /// Returns the appropriate offset determined by the <see cref="StripeOffsetPreference"/> value.
        /// </summary>
        /// <value>The offset.</value>
        public override double Offset
        {
            // Any preference other than Stripe1 selects Stripe2Offset.
            get
            {
                if (this.StripeOffsetPreference == StripeOffsetPreference.Stripe1)
                {
                    return Stripe1Offset;
                }
                else
                {
                    return Stripe2Offset;
                }
            }
        }

        /// <summary>
        /// Set only by CalculateOffsets.
        /// </summary>
        public double Stripe1Offset { get; private set; }

        public double Stripe2Offset { get; private set; }

        /// <summary>
        /// Gets the <see cref="StripeOffsetPreference"/> value.
        /// </summary>
        public StripeOffsetPreference StripeOffsetPreference
        {
            get { return _stripeOffsetPreference; }
        }

        /// <summary>
        /// Returns a clone of the current pattern.
        /// </summary>
        /// <returns>A clone of the current pattern.</returns>
        public override MaterialPattern Clone()
        {
            return new AlternatingStripeMaterialPattern(this.Width, this.Selvage, this.NumberOfRepeats, this.LowerEdgeToRepeat, this.UpperEdgeToRepeat, this.StripeOffsetPreference);
        }

        /// <summary>
        /// Adds to the base comparison an exact match of the preference and edge distances within
        /// 0.01 inclusive. An object of another type is never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherPattern = obj as AlternatingStripeMaterialPattern;
            return !ReferenceEquals(otherPattern, null) && base.Equals(otherPattern) &&
                   this.StripeOffsetPreference == otherPattern.StripeOffsetPreference &&
                   Math.Abs(this.LowerEdgeToRepeat - otherPattern.LowerEdgeToRepeat) <= 0.01 &&
                   Math.Abs(this.UpperEdgeToRepeat - otherPattern.UpperEdgeToRepeat) <= 0.01;
        }

        /// <summary>
        /// Follows the same null and reference rules as the other operators in this code, and
        /// otherwise Equals decides.
        /// </summary>
        public static bool operator ==(AlternatingStripeMaterialPattern pattern1, AlternatingStripeMaterialPattern pattern2)
        {
            if (ReferenceEquals(pattern1, pattern2))
            {
                return true;
            }

            if (ReferenceEquals(pattern1, null) || ReferenceEquals(pattern2, null))
            {
                return false;
            }

            return pattern1.Equals(pattern2);
        }

        public static bool operator !=(AlternatingStripeMaterialPattern pattern1, AlternatingStripeMaterialPattern pattern2)
        {
            return !(pattern1 == pattern2);
        }

        public override int GetHashCode()
        {
            // ReSharper disable NonReadonlyFieldInGetHashCode
            return base.GetHashCode() ^
                    _lowerEdgeToRepeat.GetHashCode() ^
                    _upperEdgeToRepeat.GetHashCode() ^
                    this.StripeOffsetPreference.GetHashCode();
            // ReSharper restore NonReadonlyFieldInGetHashCode
        }

        /// <summary>
        /// Returns the pattern with the given width.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <returns>The pattern with the new width.</returns>
        public override MaterialPattern WithWidth(double width)
        {
            // The offsets are recomputed for the new width, so they shift with it.
            return new AlternatingStripeMaterialPattern(width, this.Selvage, this.NumberOfRepeats, this.LowerEdgeToRepeat, this.UpperEdgeToRepeat, this.StripeOffsetPreference);
        }
    }
}
