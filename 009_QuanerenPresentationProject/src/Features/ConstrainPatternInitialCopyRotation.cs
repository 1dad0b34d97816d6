/*
 * Reads and changes the initial copy rotation constraint of a selection of patterns. The getters
 * ask ConstrainHelper whether all patterns share one value and fall back to a neutral result when
 * they do not. The setters do nothing while this feature or the nest editor is busy. Otherwise
 * they build a report and let ConstrainHelper apply a new constraint to every pattern under that
 * report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Project.Features
{
    public class ConstrainPatternInitialCopyRotation : Feature
    {
        /// <summary>
        /// Rotations closer than this are treated as equal, both when finding a common value and
        /// when deciding that a new value needs no change.
        /// </summary>
        private const double CommonTolerance = 0.0001d;

        public ConstrainPatternInitialCopyRotation(IEditor editor) : base(editor)
        {
        }

        public RotationType GetCopyRotationType(IEnumerable<Quaneren.Core.Pattern> patterns)
        {
            var constrainHelper = new ConstrainHelper(Editor);
            // When the helper finds no type shared by all patterns, Invalid is returned rather
            // than any single pattern's type.
            if (!constrainHelper.GetCommonConstraint(patterns,
                    (c, f) =>
                        c.InitialCopyRotation.Type == f.InitialCopyRotation.Type,
                    c => c.InitialCopyRotation.Type,
                    out var rotationType))
                return RotationType.Invalid;


            return rotationType;
        }

        public void SetCopyRotationType(IEnumerable<Quaneren.Core.Pattern> patterns, RotationType rotationType)
        {
            if (IsBusy || NestEditor.IsBusy)
                return;

            var readonlyPatterns = patterns.ToReadOnly();

            var helper = new ConstrainHelper(Editor);
            var report = new ConstrainPatternInitialCopyRotationReport(readonlyPatterns, rotationType);
            helper.ConstrainPatterns(readonlyPatterns,
                c => c.With(
                    initialCopyRotation: c.InitialCopyRotation.With(rotationType: rotationType)),
                report);
        }

        public double GetRotationValue(IEnumerable<Quaneren.Core.Pattern> patterns)
        {
            var constrainHelper = new ConstrainHelper(Editor);
            // Values that differ by less than CommonTolerance count as common, so 0.5 and 0.50005
            // match. With no common value the result is 0.
            if (!constrainHelper.GetCommonConstraint(patterns,
                    (c, f) =>
                        Math.Abs(c.InitialCopyRotation.Rotation - f.InitialCopyRotation.Rotation) < CommonTolerance,
                    c => c.InitialCopyRotation.Rotation,
                    out var commonRotation))
                return 0;

            return commonRotation;
        }

        public void SetCopyRotationValue(IEnumerable<Quaneren.Core.Pattern> patterns, double rotationValue)
        {
            if (IsBusy || NestEditor.IsBusy)
                return;

            var readonlyPatterns = patterns.ToReadOnly();

            // If every pattern is already within tolerance of the new value, nothing is applied
            // and no report is recorded.
            if (readonlyPatterns.All(p => Math.Abs(p.Constraints.InitialCopyRotation.Rotation - rotationValue) < CommonTolerance))
                return;

            var helper = new ConstrainHelper(Editor);
            var report = new ConstrainPatternInitialCopyRotationReport(readonlyPatterns, rotationValue);
            double? doubleVal = rotationValue;
            // Each pattern keeps its own rotation type, and only the rotation value is replaced.
            helper.ConstrainPatterns(readonlyPatterns,
                c => c.With(
                    initialCopyRotation:
                    c.InitialCopyRotation.With(rotationType: c.InitialCopyRotation.Type, rotation: doubleVal)),
                report);
        }

    }
}
