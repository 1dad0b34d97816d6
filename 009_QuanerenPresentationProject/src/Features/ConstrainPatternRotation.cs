/*
 * Translates rotation constraints between a small index scheme and radian step values, and applies
 * step or tilt changes to patterns. Index 0 is FreeRotationValue, 1 is step 0, 2 an eighth turn, 3
 * a quarter turn and 4 a half turn. GetConstraintStep turns an index into a step,
 * GetConstraintIndex classifies a step back into an index, and GetConstraint and GetConstraintTilt
 * read the value shared by all selected patterns. The setters return early when busy or when
 * nothing would change; otherwise they route the change through ConstrainHelper with a report.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class ConstrainPatternRotation : Feature
    {
        public ConstrainPatternRotation(IEditor editor)
            : base(editor)
        {
        }

        public int GetConstraintIndex(double step)
        {
            const double eighthOfFullRotation = Math.PI * 2 / 8.0;

            // A zero step is checked first and maps to index 1. Zero leaves no remainder for any
            // divisor, so it would otherwise fall into a later branch.
            if (Math.Abs(step) < double.Epsilon)
            {
                return 1;
            }

            // The step is reduced modulo a full turn before being compared with FreeRotationValue.
            if (step % (Math.PI * 2) <= RotationConstraint.FreeRotationValue)
            {
                return 0;
            }

            // The remaining tests run from coarsest to finest, because a multiple of π is also a
            // multiple of π/2 and π/4. For example, step π gives remainder 0 here and index 4.
            // Step π/2 leaves π/2 here but 0 on the next test, giving index 3.
            if (step % Math.PI < 1e-3)
            {
                return 4;
            }

            if (step % (Math.PI / 2) < 1e-3)
            {
                return 3;
            }

            if (step % eighthOfFullRotation < 1e-3)
            {
                return 2;
            }

            // -1 means the step matches none of the recognised increments.
            return -1;
        }

        public int GetConstraint(IEnumerable<Pattern> patterns)
        {
            ConstrainHelper helper = new ConstrainHelper(Editor);

            double rotationStep;

            // Steps count as the same when they are within 1e-6 of each other.
            bool patternsAreDifferent = !helper.GetCommonConstraint(
                patterns,
                (container, cons) => Math.Abs((double)container.Rotation.Step - (double)cons.Rotation.Step) < 1e-6,
                container => (double)container.Rotation.Step,
                out rotationStep);

            if (patternsAreDifferent)
            {
                // -1 is returned for mixed steps. GetConstraintIndex also returns -1 for a shared
                // step it does not recognise.
                return -1;
            }

            return GetConstraintIndex(rotationStep);
        }

        public double GetConstraintStep(int constraint)
        {
            const double eighthOfFullRotation = Math.PI * 2 / 8.0;

            switch (constraint)
            {
                case 0:
                    return RotationConstraint.FreeRotationValue;
                case 1:
                    return 0;
                case 2:
                    return eighthOfFullRotation;
                case 3:
                    return Math.PI / 2;
                case 4:
                    return Math.PI;
                // Unrecognised indices fall back to step 0, the same value as index 1.
                default:
                    return 0;
            }
        }

        public double GetConstraintTilt(IEnumerable<Pattern> patterns)
        {
            ConstrainHelper helper = new ConstrainHelper(Editor);

            double rotationTilt;

            bool patternsAreDifferent = !helper.GetCommonConstraint(
                patterns,
                (container, cons) => Math.Abs(container.Rotation.Tilt - cons.Rotation.Tilt) < 1e-6,
                container => container.Rotation.Tilt,
                out rotationTilt);

            if (patternsAreDifferent)
            {
                // -1 signals to the caller that the patterns have different tilts.
                return -1;
            }

            return rotationTilt;
        }

        public void SetConstraint(IEnumerable<Pattern> patterns, int constraint)
        {
            if (IsBusy || NestEditor.IsBusy)
            {
                return;
            }

            // The index is converted to radians first so the no-change check can compare steps.
            // For example, index 3 becomes π/2, and patterns already within 0.001 of it count as
            // unchanged.
            double step = GetConstraintStep(constraint);

            IReadOnlyList<Pattern> patternsToConstrain = patterns.ToReadOnly();

            // If every pattern's step is already within 0.001, nothing is recorded. An empty
            // selection also returns here.
            if (patternsToConstrain.All(p => Math.Abs((double)p.Constraints.Rotation.Step - step) < 0.001))
            {
                return;
            }

            ConstrainHelper helper = new ConstrainHelper(Editor);
            ConstrainPatternRotationReport report = new ConstrainPatternRotationReport(patternsToConstrain, step);
            // The step is wrapped in a NonnegativeDouble with 1e-5 as its second argument, and the
            // tilt argument of Rotation.With is null. Only the rotation position of the
            // container's With is filled.
            helper.ConstrainPatterns(
                patternsToConstrain,
                c => c.With(null, c.Rotation.With(new NonnegativeDouble(step, 1e-5), null), null, null),
                report);
        }

        public void SetConstraintTilt(IEnumerable<Pattern> patterns, double tilt)
        {
            if (IsBusy || NestEditor.IsBusy)
            {
                return;
            }

            IReadOnlyList<Pattern> patternsToConstrain = patterns.ToReadOnly();

            // Uses the same 0.001 tolerance as SetConstraint, and an empty selection returns here
            // as well.
            if (patternsToConstrain.All(p => Math.Abs(p.Constraints.Rotation.Tilt - tilt) < 0.001))
            {
                return;
            }

            ConstrainHelper helper = new ConstrainHelper(Editor);
            ConstrainPatternRotationTiltReport report = new ConstrainPatternRotationTiltReport(patternsToConstrain, tilt);
            // Only the tilt is given to Rotation.With, and its step argument is null.
            helper.ConstrainPatterns(
                patternsToConstrain,
                c => c.With(null, c.Rotation.With(null, tilt), null, null),
                report);
        }
    }
}
