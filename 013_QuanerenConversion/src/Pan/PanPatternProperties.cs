/*
 * Nesting settings for a pattern: a quota with its multiplier and a rotation constraint's step and
 * tilt. DefaultProperties sets quota and multiplier to 1 and takes step and tilt from
 * RotationConstraint.FullRotation.
 */
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Conversion.Pan
{
    public struct PanPatternProperties
    {
        public int Quota;
        public int QuotaMultiplier;
        public NonnegativeDouble RotationConstraintStep;
        public double RotationConstraintTilt;

        private PanPatternProperties(int quota, int quotaMultiplier,
            NonnegativeDouble rotationConstraintStep, double rotationConstraintTilt)
        {
            Quota = quota;
            QuotaMultiplier = quotaMultiplier;
            RotationConstraintStep = rotationConstraintStep;
            RotationConstraintTilt = rotationConstraintTilt;
        }

        /// <summary>
        /// Copies all four values from source through the private constructor.
        /// </summary>
        public PanPatternProperties(PanPatternProperties source) : this(source.Quota, source.QuotaMultiplier,
            source.RotationConstraintStep, source.RotationConstraintTilt)
        {
            Quota = source.Quota;
            QuotaMultiplier = source.QuotaMultiplier;
            RotationConstraintStep = source.RotationConstraintStep;
        }

        public static readonly PanPatternProperties DefaultProperties = new PanPatternProperties(1, 1, RotationConstraint.FullRotation.Step, RotationConstraint.FullRotation.Tilt);
    }
}
