/*
 * Checks RotationManager's tolerance when an angle lands close to a multiple of a copy's rotation
 * step. The test uses a pattern with no entities whose constraint allows quarter-turn steps.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Xunit;

namespace Quaneren.Tests.PresentationCore
{
    public class RotationManagerTests
    {
        private static Copy QuarterTurnCopy(InitialCopyRotation initialRotation = null)
        {
            // The rotation constraint uses a step of π/2. The optional initial rotation is passed
            // through, so an angle can be measured from a starting turn.
            var constraints = new PatternConstraintContainer(new QuotaConstraint(),
                new RotationConstraint(new NonnegativeDouble(Math.PI / 2), 0), new MaterialIdConstraint(), initialRotation);
            var pattern = new Pattern(new Entity[0], Guid.Empty, PerimeterType.Box, PerimeterOptions.OnlyContinuous, constraints);
            return new Copy(pattern, Point2d.Zero);
        }

        // No alignment layer is chosen, as in a nest without alignment entities.
        private static AlignmentManager NoAlignment() =>
            (AlignmentManager)FormatterServices.GetUninitializedObject(typeof(AlignmentManager));

        [Fact]
        public void AnAngleJustUnderTwoStepsIsAccepted()
        {
            // π − 0.0005 lies 0.0005 short of two quarter-turn steps (2 × π/2 = π), so the check
            // must allow at least that much slack around a step multiple.
            Assert.True(RotationManager.CanRotateCopyBy(QuarterTurnCopy(), NoAlignment(), Math.PI - 0.0005));
            // Measured from an initial quarter turn, an angle just above zero is one step back.
            var copy = QuarterTurnCopy(new InitialCopyRotation(RotationType.Custom, Math.PI / 2));
            Assert.True(RotationManager.CanRotateCopiesTo(new List<Copy> { copy }, NoAlignment(), "0.0005"));
        }
    }
}
