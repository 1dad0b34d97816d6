using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Nesting.Pattern
{
    /// <summary>
    /// QuotaConstraint applies a "quantity" restriction to the containing pattern.
    /// </summary>
    /// <remarks>
    /// BaseQuota specifies the individual number of copies of a Pattern that will be be applied to an
    /// object.  Multiplier is used to compute the total number of copies.  For example, Pattern1 with a
    /// BaseQuota of 2, and pattern2 with a BaseQuota of 3, has a total of 5 patterns to fit.  Pattern1
    /// contains a multiplier of 5 and pattern 2 contains a multiplier of 4.
    /// </remarks>
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    [ObfuscationAttribute(Exclude = true)]
    [Serializable]
    public class QuotaConstraint : PatternConstraint
    {
        /// <summary>
        /// The individual quota to apply to the pattern.
        /// </summary>
        [DataMember(Name="Base")]
		private readonly int _baseQuota;
        /// <summary>
        /// The multiplier to determine the number of copies in the nest.
        /// </summary>
        [DataMember(Name="Multiplier")]
		private readonly int _multiplier;
        /// <summary>
        /// Flags whether to force the zones quota on to all remaining patterns regardless of other constraints.
        /// </summary>
        [DataMember(Name="Enforce")]
        private readonly bool _enforce;

        public QuotaConstraint() : this(1, 1, false)
        {
        }

        /// <summary>
        /// Zero is allowed for both values. It gives a total quota of 0, which HasValidQuota
        /// rejects only when Enforce is set.
        /// </summary>
        public QuotaConstraint(int baseQuota, int multiplier, bool enforce)
        {
            if (baseQuota < 0)
                throw new InvalidOperationException("Cannot set quota to less than 0");
            if (multiplier < 0)
                throw new InvalidOperationException("Cannot set multiplier to less than 0");

            _baseQuota = baseQuota;
            _multiplier = multiplier;
            _enforce = enforce;
        }

        /// <summary>
        /// Copies the fields without the range checks, which the source already passed.
        /// </summary>
        public QuotaConstraint(QuotaConstraint quota)
        {
            _baseQuota = quota.BaseQuota;
            _multiplier = quota.Multiplier;
            _enforce = quota.Enforce;
        }
        /// <summary>
        /// The individual quota to apply to the pattern.
        /// </summary>
		public int BaseQuota => _baseQuota;

        /// <summary>
        /// The multiplier to determine the number of copies in the nest.
        /// </summary>
		public int Multiplier => _multiplier;

        /// <summary>
        /// For example BaseQuota 3 and Multiplier 4 give 12 copies. Values are not checked for int
        /// overflow, so a very large product wraps around.
        /// </summary>
        public int TotalQuota => _baseQuota * _multiplier;

        public bool Enforce => _enforce;
        /// <summary>
        /// An enforced quota needs at least one copy. A quota that is not enforced is always valid,
        /// even at zero.
        /// </summary>
        public bool HasValidQuota => !Enforce || TotalQuota > 0;

        public QuotaConstraint With(int? baseQuota = null,
            int? multiplier = null,
            bool? enforce = null)
        {
            return new QuotaConstraint(baseQuota ?? _baseQuota, multiplier ?? _multiplier, enforce ?? _enforce);
        }

        public QuotaConstraint Clone()
        {
            return new QuotaConstraint(this.BaseQuota, this.Multiplier, this.Enforce);
        }
        public override bool Equals(object obj)
        {
            QuotaConstraint quota = obj as QuotaConstraint;
            return this == quota;
        }

        /// <summary>
        /// Throws when other is null.
        /// </summary>
        public bool Equals(QuotaConstraint other)
        {
            return BaseQuota == other.BaseQuota &&
                   Multiplier == other.Multiplier &&
                   Enforce == other.Enforce;
        }
        public static bool operator ==(QuotaConstraint obj1, QuotaConstraint obj2)
        {
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }
            if (obj1 is null || obj2 is null)
            {
                return false;
            }
            return obj1.Equals(obj2);
        }

        public static bool operator !=(QuotaConstraint ob1, QuotaConstraint obj2)
        {
            return !(ob1 == obj2);
        }

        public override int GetHashCode()
        {
            // XOR gives 0 whenever BaseQuota equals Multiplier, and swapping the two values gives
            // the same hash.
            return BaseQuota.GetHashCode() ^
                Multiplier.GetHashCode();
        }
    }
}
