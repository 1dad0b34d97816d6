/*
 * Applies a fixed rotation to the current pattern selection in one committed step, with the angle
 * and pivot supplied by subclasses through Degrees and RotateAbout. Execute first checks that
 * neither this editor nor the nest editor is busy. It then moves both into CommittingChanges,
 * builds rotated copies of the selected patterns and hands the before and after sets, with an undo
 * report, to ReplacePatterns. Two ChangesCompleted handlers return each editor to None once its
 * commit finishes, and each detaches itself so it runs once per Execute.
 */
extern alias PresentationPattern;
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using JetBrains.Annotations;
using Quaneren.Presentation.Project.States;
using RotateAbout = PresentationPattern::Quaneren.Presentation.Pattern.Tools.Actions.RotateAbout;

namespace Quaneren.Presentation.Project.Actions
{
    public abstract class RotatePatterns : Action
    {
        protected RotatePatterns(IEditor editor)
            : base(editor)
        {
        }

        /// <summary>
        /// Rotation angle in degrees; Execute converts it to radians for the geometry but passes
        /// the degree value unchanged to the report.
        /// </summary>
        protected abstract double Degrees { get; }

        /// <summary>
        /// Chooses the pivot: Bounds turns the whole selection about one shared point, Element
        /// turns each pattern about its own centroid.
        /// </summary>
        protected abstract RotateAbout RotateAbout { get; }

        private void Editor_ChangesCompleted([CanBeNull] object sender, ChangesCompletedEventArgs e)
        {
            // Completion events raised while this editor is in any other state are ignored and
            // leave the handler attached.
            if (!(CurrentState is CommittingChanges))
            {
                return;
            }

            ChangesCompleted -= Editor_ChangesCompleted;
            CurrentState = new None();
        }

        private void NestEditor_ChangesCompleted([CanBeNull] object sender, ChangesCompletedEventArgs e)
        {
            if (!(NestEditor.CurrentState is CommittingChanges))
            {
                return;
            }

            // Detaching here means later commits by the nest editor no longer reset it to None.
            NestEditor.ChangesCompleted -= NestEditor_ChangesCompleted;
            NestEditor.CurrentState = new None();
        }

        public sealed override void Execute(ProfileData data)
        {
            // Only an idle editor or one in multi-selection can start the rotation; a commit still
            // in flight also stops here, because its state is CommittingChanges.
            if (!(CurrentState is None) && !(CurrentState is SelectingMultiplePatterns))
            {
                return;
            }

            if (!(NestEditor.CurrentState is None))
            {
                return;
            }

            if (Patterns.Selected.Count == 0 || !CanEditPatterns)
            {
                return;
            }

            // Both editors are marked busy before any work, so a repeated Execute returns at the
            // guards above until the completion handlers reset them.
            CurrentState = new CommittingChanges();
            NestEditor.CurrentState = new CommittingChanges();

            // For example, 90 degrees becomes about 1.5708 radians.
            double radians = CallabexMath.ToRadians(Degrees);
            // Snapshot of the selection that serves as the before-set for ReplacePatterns and the
            // report.
            System.Collections.ObjectModel.ReadOnlyCollection<Quaneren.Core.Pattern> prePatterns = Patterns.Selected.ToReadOnly();

            System.Collections.ObjectModel.ReadOnlyCollection<Quaneren.Core.Pattern> postPatterns;
            Core.UndoRedo.OperationReport operationReport;
            switch (RotateAbout)
            {
                case RotateAbout.Bounds:
                    // The pivot is the center of the rectangle enclosing every selected pattern's
                    // presentation bounds. It is computed once, so all patterns turn about the
                    // same point and keep their layout relative to each other.
                    var center = new RectangularBounds(Patterns.Selected.Select(p => p.GetPresentationBounds()))
                        .Center;
                    postPatterns = Patterns.Selected.Select(p =>
                        CommitRotatedPatternsAboutCenter.RotatePattern(p, center, radians)).ToReadOnly();
                    operationReport = new CommitRotatedPatternsAboutCenterReport(prePatterns, center, Degrees);

                    break;

                case RotateAbout.Element:
                    postPatterns = Patterns.Selected.Select(c => CommitRotatedPatternsAboutCentroid.RotatePattern(c, radians))
                        .ToReadOnly();
                    operationReport = new CommitRotatedPatternsAboutCentroidReport(prePatterns, Degrees);

                    break;

                default:
                    // Reached only for a RotateAbout value other than the two handled above.
                    throw new ArgumentOutOfRangeException();
            }

            // Subscribing before ReplacePatterns means the handlers are attached whenever
            // completion is raised, whether during that call or later.
            ChangesCompleted += Editor_ChangesCompleted;
            NestEditor.ChangesCompleted += NestEditor_ChangesCompleted;

            ReplacePatterns(prePatterns, postPatterns, operationReport, GeometryResourceGeneration.New);
        }
    }
}
