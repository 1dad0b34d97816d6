/*
 * Turns rotation choices given as text into radian steps. It also rebuilds a pattern's constraints
 * from a rotation step, material id, quota multiplier and initial copy rotation, and returns the
 * result of pattern.With using the new container.
 */
namespace Workflow.Utilities {
    using System;
    using Quaneren.Core.Nesting.Pattern;
    using Quaneren.Core.Mathematics;

    public static class PatternConstraints {
        /// <summary>
        /// "45", "90" and "180" become radians (for example "90" gives π/2 ≈ 1.5708), "Full"
        /// becomes 0 and "None" becomes RotationConstraint.FreeRotationValue. Any other text, null
        /// included, reaches the default case and throws ArgumentOutOfRangeException.
        /// </summary>
        public static double GetRotationConstraintStep(string step) {
            switch (step) {
                case "None":
                    return RotationConstraint.FreeRotationValue;
                case "Full":
                    return 0d;
                case "45":
                    return Math.PI / 4;
                case "90":
                    return Math.PI / 2;
                case "180":
                    return Math.PI;
                default:
                    throw new ArgumentOutOfRangeException(nameof(step), step, null);
            }
        }

        public static Quaneren.Core.Pattern SetPatternConstraints(Quaneren.Core.Pattern pattern, double rotationStep, string materialId, int multiplier, double initialCopyRotation) {
            MaterialIdConstraint materialIdConstraint = new MaterialIdConstraint(materialId, MaterialConstraintType.Loose);
            // The existing base quota and multiplier are folded into the new base, and the
            // caller's multiplier applies on top: base 4 with multiplier 2 becomes base 8 with the
            // new multiplier.
            QuotaConstraint quotaConstraint = new QuotaConstraint(pattern.Constraints.Quota.BaseQuota * pattern.Constraints.Quota.Multiplier, multiplier, true);
            RotationConstraint rotationConstraint = pattern.Constraints.Rotation.WithStep(new NonnegativeDouble(rotationStep));
            // Only an exact zero of either sign is below double.Epsilon, so 0 and -0 give
            // RotationType.Zero while every other value, NaN included, is kept as Custom.
            InitialCopyRotation initialCopyRotationConstraint = new InitialCopyRotation(System.Math.Abs(initialCopyRotation) < double.Epsilon ? RotationType.Zero : RotationType.Custom, initialCopyRotation);
            PatternConstraintContainer container = new PatternConstraintContainer(quotaConstraint, rotationConstraint, materialIdConstraint, initialCopyRotationConstraint);

            return pattern.With(constraints: container);
        }
    }
}
