/*
 * Checks how RotationConstraint snaps and limits rotations by a step and a tilt, how a zero step
 * locks rotation, and that QuotaConstraint equality includes its enforce flag.
 */
using System;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class NestingConstraintTests
    {
        [Fact]
        public void RotationSnapsToTheNearestStepFromTheInitialRotation()
        {
            var quarter = new NonnegativeDouble(Math.PI / 2);

            // 1.4 / (π/2) ≈ 0.89 rounds to 1 step, which gives π/2.
            Assert.Equal(Math.PI / 2, RotationConstraint.GetNearestRotation(1.4, quarter), 10);
            // Steps are counted from 0.1. (3.0 − 0.1) / (π/2) ≈ 1.85 rounds to 2, which gives 0.1
            // + π ≈ 3.24.
            Assert.Equal(0.1 + Math.PI, RotationConstraint.GetNearestRotation(3.0, quarter, 0, 0.1), 10);
        }

        [Fact]
        public void TiltKeepsRotationsCloseToAStepAndCapsTheOthers()
        {
            var constraint = new RotationConstraint(new NonnegativeDouble(Math.PI / 2), 0.1);

            // An offset of 0.05 from the π/2 step is within the 0.1 tilt and is kept. Offsets of
            // +0.5 and −0.5 are capped at +0.1 and −0.1.
            Assert.Equal(Math.PI / 2 + 0.05, constraint.GetNearestConstrainedRotation(Math.PI / 2 + 0.05, 0), 10);
            Assert.Equal(Math.PI / 2 + 0.1, constraint.GetNearestConstrainedRotation(Math.PI / 2 + 0.5, 0), 10);
            Assert.Equal(Math.PI / 2 - 0.1, constraint.GetNearestConstrainedRotation(Math.PI / 2 - 0.5, 0), 10);
        }

        [Fact]
        public void AZeroStepLocksTheRotation()
        {
            var locked = RotationConstraint.FullRotation.With(step: NonnegativeDouble.Zero);

            Assert.False(locked.CanRotate());
            Assert.True(RotationConstraint.FullRotation.CanRotate());
            // With rotation locked, the result is the second argument, 0.3, whatever rotation is
            // asked for.
            Assert.Equal(0.3, locked.GetNearestConstrainedRotation(2.0, 0.3));
        }

        [Fact]
        public void QuotasThatDifferOnlyInEnforceAreNotEqual()
        {
            var quota = new QuotaConstraint(2, 3, false);

            // The quotas share 2 and 3 and differ only in enforce, which is enough to make them
            // unequal.
            Assert.NotEqual(quota, quota.With(enforce: true));
        }
    }
}
