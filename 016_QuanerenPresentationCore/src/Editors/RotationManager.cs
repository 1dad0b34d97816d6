/*
 * Decides whether selected nesting copies may be rotated by a relative amount or to an absolute
 * angle. Each public method wraps or parses its input and passes it to a private check. That check
 * rejects an empty selection and one in which no copy can rotate. It then applies the alignment
 * rule when the current alignment layer touches the copies, and otherwise tests each copy's
 * rotation step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Core.Editors
{
    public static class RotationManager
    {
        private static bool CanRotate(Copy copy, double angle, bool includeInitialRotation)
        {
            if (Math.Abs(copy.Source.Constraints.Rotation.Step) < 1e-12)
            {
                // The angle step size is not a practical size so we cannot rotate to any position.
                return false;
            }

            // A step no larger than RotationConstraint.FreeRotationValue counts as free rotation,
            // so any angle passes.
            if (Math.Abs(copy.Source.Constraints.Rotation.Step) <= RotationConstraint.FreeRotationValue)
            {
                return true;
            }

            var angleRad = Math.Abs(angle);
            // With the initial rotation included, the angle is measured from the source's initial
            // copy rotation; for example, step pi/2, initial rotation 0.1 and angle 0.1 + pi give
            // a relative angle of pi, which leaves remainder 0.
            var relativeAngle = includeInitialRotation ? angleRad - InitialCopyRotation.GetInitialCopyRotation(copy.Source) : angleRad;

            // The tolerance is 0.001. The second test accepts an angle just under a multiple of the step, where
            // the remainder (of either sign) is close to the step rather than to zero. With a step of pi/2, an
            // angle of pi leaves 0 and is accepted.
            return Math.Abs(relativeAngle % copy.Source.Constraints.Rotation.Step) < 0.001 || Math.Abs(Math.Abs(relativeAngle % copy.Source.Constraints.Rotation.Step) - copy.Source.Constraints.Rotation.Step) < 0.001;
        }

        public static bool CanRotateCopyBy(Copy copy, AlignmentManager alignmentManager, double delta)
        {
            // The array satisfies IReadOnlyCollection, so the private overload does the work.
            return CanRotateCopiesBy(new[]
                                     {
                                         copy
                                     },
                                     alignmentManager,
                                     delta);
        }

        /// <summary>
        /// The text is taken as degrees and turned into radians; text that does not parse gives
        /// false.
        /// </summary>
        public static bool CanRotateCopiesBy(List<Copy> selectedCopies, AlignmentManager alignmentManager, string deltaDegrees)
        {
            if (!deltaDegrees.IsDouble())
            {
                return false;
            }

            return CanRotateCopiesBy(selectedCopies, alignmentManager, deltaDegrees.AsDouble().ToRadians());
        }

        private static bool CanRotateCopiesBy(IReadOnlyCollection<Copy> selectedCopies, IAlignmentManager alignmentManager, double delta)
        {
            if (selectedCopies.Count == 0)
            {
                return false;
            }

            // Rotation is refused here only when every copy forbids it; a mix goes on to the later
            // checks.
            if (selectedCopies.All(c => !c.Source.Constraints.Rotation.CanRotate()))
            {
                return false;
            }

            // Copies tied to the alignment layer may only turn by a half turn. The comparison
            // accepts plus or minus pi within a tolerance of 0.001.
            if (alignmentManager.CurrentAlignmentLayer != null && selectedCopies.SelectMany(c => c.GetAlignmentEntities(alignmentManager.CurrentAlignmentLayer)).Any())
            {
                return Math.Abs(Math.Abs(delta) - Math.PI) < 0.001;
            }

            // Every copy must accept the delta on its own step; with a step of pi/2, a delta of
            // pi/4 leaves remainder pi/4, which fails both tests.
            return selectedCopies.All(c => CanRotate(c, delta, false));
        }

        public static bool CanRotateCopyTo(Copy copy, AlignmentManager alignmentManager, double angle)
        {
            return CanRotateCopiesTo(new[]
                                     {
                                         copy
                                     },
                                     alignmentManager,
                                     angle);
        }

        public static bool CanRotateCopiesTo(List<Copy> selectedCopies, AlignmentManager alignmentManager, string angle)
        {
            if (!angle.IsDouble())
            {
                return false;
            }

            return CanRotateCopiesTo(selectedCopies, alignmentManager, angle.AsDouble());
        }

        private static bool CanRotateCopiesTo(IReadOnlyCollection<Copy> selectedCopies, IAlignmentManager alignmentManager, double angle)
        {
            if (selectedCopies.Count == 0)
            {
                return false;
            }

            if (selectedCopies.All(c => !c.Source.Constraints.Rotation.CanRotate()))
            {
                return false;
            }

            if (alignmentManager.CurrentAlignmentLayer != null)
            {
                // Each aligned entity yields its alignment rotation for the current direction, and
                // Distinct keeps one entry per value, comparing them exactly.
                var alignmentRotations = selectedCopies.SelectMany(c => c.GetAlignmentEntities(alignmentManager.CurrentAlignmentLayer)).Select(e => AlignmentManager.GetAlignmentRotation(e, alignmentManager.AlignmentDirection)).Distinct().ToList();
                if (alignmentRotations.Any())
                {
                    if (alignmentRotations.Count != 1)
                    {
                        // All entities must be aligned at a consistent angle to rotate.
                        return false;
                    }

                    var alignmentRotation = alignmentRotations[0];
                    // The target may be the alignment rotation or its opposite; a rotation of pi/2
                    // allows pi/2 or (pi + pi/2) % 2pi = 3pi/2.
                    return angle.IsSameAngleAs(alignmentRotation, 0.001) || angle.IsSameAngleAs((Math.PI + alignmentRotation) % (Math.PI * 2), 0.001);
                }
            }

            // Unlike the relative check, one copy accepting the angle is enough, and the angle is
            // measured from each copy's initial rotation.
            return selectedCopies.Any(c => CanRotate(c, angle, true));
        }
    }
}
